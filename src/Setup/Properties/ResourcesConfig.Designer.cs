namespace Setup.Properties
{
    /// <summary>
    /// Strongly typed access to ResourcesConfig.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourcesConfig
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Setup.Properties.ResourcesConfig", typeof(ResourcesConfig).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 登录服务器地址
        /// </summary>
        internal static string DownLoadPath
        {
            get { return ResourceManager.GetString("DownLoadPath"); }
        }
    }
}
