/*
 * Exposes the operating system's name, version and architecture as read-only strings for display.
 * Name and version are read once, through field initializers, when the model is created, while
 * architecture is checked on every read.
 */
using Ixtevik.Common;
using System;
using System.Management;

namespace Ixtevik.STVXCognitive.Model
{
    /// <summary>
    /// OS情報モデルクラス
    /// </summary>
    public class PlatformModel : FunctionModel
    {
        #region フィールド
        //================================================
        // OSの名前
        readonly string platform_ = PixUtility.GetPlatformName();
        /// <summary>
        /// The version object is converted to text once, so later reads return this same string.
        /// </summary>
        readonly string osVersion_ = PixUtility.GetOsVersion().ToString();


        #endregion


        #region コンストラクタ／デストラクタ
        //================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="modelRoot">モデル綴ルート</param>
        public PlatformModel(ModelRoot modelRoot) : base(modelRoot)
        {

        }
        #endregion


        #region プロパティ
        //================================================
        /// <summary>
        /// OSの名前を取得する
        /// </summary>
        public string PlatformName { get { return platform_; } }

        /// <summary>
        /// OSのバージョンを取得する
        /// </summary>
        public string PlatformVersion { get { return osVersion_; } }

        /// <summary>
        /// OSのアーキテクチャを取得する
        /// 64bitの場合は "64bit" を返す
        /// 32bitの場合は "32bit" を返す
        /// </summary>
        public string PlatformArchitecture
        {
            get
            {
                // This reports the operating system's bitness, not the process's: a 32-bit process
                // on a 64-bit system still gets "64bit".
                if (Environment.Is64BitOperatingSystem)
                {
                    return "64bit";
                }
                else
                {
                    return "32bit";
                }
            }
        }
        #endregion
    }
}
