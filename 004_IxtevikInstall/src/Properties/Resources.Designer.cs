namespace Ixtevik.Install.Properties
{
    /// <summary>
    /// Resources.resx の厳密に型指定されたリソース クラス。
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        /// <summary>
        /// このクラスで使用されるキャッシュされた ResourceManager インスタンス。
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Ixtevik.Install.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// インストールメニューの背景画像。
        /// </summary>
        internal static global::System.Drawing.Bitmap STVX_instmenu_BG
        {
            get
            {
                object obj = ResourceManager.GetObject("STVX_instmenu_BG");
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
