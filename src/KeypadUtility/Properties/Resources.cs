/*
 * Gives lazy access to the assembly's string resources: ResourceManager builds a manager for the
 * KeypadUtility.Properties.Resources resource set on first read and returns that same manager
 * afterwards.
 */
namespace KeypadUtility.Properties {

    /// <summary>
    /// 文字列リソース(Resources.resx)へのアクセスクラス
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("KeypadUtility.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
