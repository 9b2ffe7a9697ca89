using System;
using System.Linq;

using System.IO;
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

        public GH_SeltaDex(GH_SeltaDex other)
            : base(other.Value)
        { }

        

        public override IGH_Goo Duplicate()
        {
            return new GH_SeltaDex(this);
        }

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
            return this.Value.ToString();
       
        }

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

            string ObjectToString = Convert.ToBase64String(stream.ToArray());

            writer.SetString("Object_bin", ObjectToString);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            string serialisedPreview = "";
            if (reader.TryGetString("Object_bin", ref serialisedPreview))
            {
                IFormatter format1 = new BinaryFormatter();
                MemoryStream stream1 = new MemoryStream(Convert.FromBase64String(serialisedPreview));

                try
                {
                    stream1.Position = 0;
                    this.Value = (ISeltaDex)format1.Deserialize(stream1);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                
            }

            return base.Read(reader);
        }
    }
}
