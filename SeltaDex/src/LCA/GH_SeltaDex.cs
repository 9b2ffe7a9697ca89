/*
 * Wraps an LCA object (profile, material or construction) as Grasshopper goo so it can pass
 * between components and be saved with a document. Write turns the wrapped value into bytes with
 * BinaryFormatter, encodes them as Base64 and stores them under the key Object_bin. Read fetches
 * that key, decodes it and rebuilds the value through LcaObjectBinder, which rejects unlisted
 * types. Both then hand over to the base class's own read or write.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SeltaDex.LCA
{
    // Goo wrapping a LCAProfile, Material or Construction
    public class GH_SeltaDex : GH_Goo<ISeltaDex>
    {
        public GH_SeltaDex()
                : base()
        { }

        

        public GH_SeltaDex(ISeltaDex element)
            : base(element)
        { }

        /// <summary>
        /// Passes other's Value reference to the base constructor; Duplicate relies on this to make
        /// a new wrapper from the current one.
        /// </summary>
        public GH_SeltaDex(GH_SeltaDex other)
            : base(other.Value)
        { }

        

        public override IGH_Goo Duplicate()
        {
            return new GH_SeltaDex(this);
        }

         /// <summary>
         /// Reported valid even when Value is null.
         /// </summary>
         public override bool IsValid
        {
            get {return true; }
        }
        public override string TypeName
        {
            get { return "LCA Object"; }
        }

        public override string TypeDescription
        {
         
            get { return "A LCA Object (LCA Profile, Material, Construction)"; }
        }

        public override string ToString()
        {
            return this.Value == null ? "Null" : this.Value.ToString();
       
        }

        /// <summary>
        /// Refuses every cast, so Grasshopper cannot convert the wrapped object to another goo or
        /// type.
        /// </summary>
        public override bool CastTo<Q>(ref Q target) { return false; }

        

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {

            IFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();

            try
            {
                formatter.Serialize(stream, this.Value);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The bytes are kept as Base64 text because the writer receives them through
            // SetString.
            string ObjectToString = Convert.ToBase64String(stream.ToArray());

            writer.SetString("Object_bin", ObjectToString);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            string objectString = "";
            // When the key is missing, Value keeps whatever it held and only the base read runs.
            if (reader.TryGetString("Object_bin", ref objectString))
            {
                // The binder is set before Deserialize, so each type name met in the stream goes
                // through BindToType.
                IFormatter formatter = new BinaryFormatter { Binder = new LcaObjectBinder() };
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(objectString));

                try
                {
                    stream.Position = 0;
                    this.Value = (ISeltaDex)formatter.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                
            }

            return base.Read(reader);
        }

        /// <summary>
        /// Lets the formatter build only what an LCA object holds: the types of the plug-in, of
        /// Seltator, of the geometry and of Grasshopper's goo, plain values, texts, ids, and
        /// lists and arrays of them. A stored object string that names any other type is refused.
        /// </summary>
        sealed class LcaObjectBinder : SerializationBinder
        {
            static readonly Assembly[] Owned = { typeof(GH_SeltaDex).Assembly, typeof(Seltator.UnitTypes).Assembly, typeof(Rhino.Geometry.GeometryBase).Assembly };
            static readonly Type[] Plain = { typeof(string), typeof(Guid), typeof(List<>) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Joins the two parts into an assembly-qualified name; a type that cannot be
                // resolved gives null and is refused like a disallowed one, and the exception ends
                // the Read.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !Allowed(type))
                {
                    throw new SerializationException("A stored LCA object may not hold " + typeName);
                }
                return type;
            }

            static bool Allowed(Type type)
            {
                // Checks recursively. Material[] passes through its element type, and
                // List<Material> passes because List<> is in Plain and Material lives in the
                // plug-in's assembly. Dictionary<string, Material> fails on Dictionary<,>.
                if (type.IsArray)
                    return Allowed(type.GetElementType());
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                    return Allowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(Allowed);
                return type.IsPrimitive || Plain.Contains(type) || Owned.Contains(type.Assembly)
                    || (type.Assembly == typeof(GH_Goo<>).Assembly && type.Namespace == typeof(GH_Goo<>).Namespace);
            }
        }
    }
}
