namespace Setup.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Setup.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap login1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("login1"); }
        }

        internal static global::System.Drawing.Bitmap login2
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("login2"); }
        }
    }
}
