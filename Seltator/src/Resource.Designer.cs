namespace Seltator
{
    /// <summary>
    /// Strongly typed access to the strings in Resource.resx.
    /// </summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Seltator.Resource", typeof(Resource).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Comment for a row with solidity and no comment of its own: {0} is the solidity.
        /// </summary>
        internal static string CommentSolidityEmptyFormat
        {
            get { return ResourceManager.GetString("CommentSolidityEmptyFormat"); }
        }

        /// <summary>
        /// Comment for a row with solidity: {0} is its comment, {1} the solidity.
        /// </summary>
        internal static string CommentSolidityFormat
        {
            get { return ResourceManager.GetString("CommentSolidityFormat"); }
        }
    }
}
