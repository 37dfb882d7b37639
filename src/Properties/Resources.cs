namespace Unity.Properties {
    /// <summary>
    /// Images shipped inside the assembly (embedded resources named in Unity.csproj).
    /// </summary>
    internal class Resources {

        /// <summary>
        /// The image shown while a screenshot is being POSTed.
        /// </summary>
        internal static System.Drawing.Bitmap loading {
            get {
                return new System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Unity.Properties.loading.png"));
            }
        }
    }
}
