/*
 * Final page of the first-time setup, showing a fixed title and a closing note about how the
 * program guide gets collected. The Preface getter chooses the note on every read: the base text,
 * or for Pelvitia destinations the variant with remote-control guidance added. The page is a
 * singleton, so the wizard reuses the same object on every visit.
 */
#region NameSpaces
using System.ComponentModel;

using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
#endregion

namespace Ixtevik.DTV_X.ViewModel
{
    public class FinishPreferViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// Base completion note; the application name is inserted when the instance is built.
        /// </summary>
        private readonly string _prefaceFirst = "以上で初回設定は完了です。" + "\n\n" + "【ご注意】" + "\n" +
              "初回使用時は番組表の情報がありません。" +
              "番組を数分間見ることで、その放送局の番組表を取得できます。" +
              "すべての放送局の番組を取得するには、" + Config.AppConfig.AppName + " を待機モードにしてください。" +
              "ただし、取得には数十分かかる場合があります。";

        /// <summary>
        /// Same text as _prefaceFirst, followed by the remote-control guidance paragraph.
        /// </summary>
        private readonly string _prefaceFirstFJ = "以上で初回設定は完了です。" + "\n\n" + "【ご注意】" + "\n" +
               "初回使用時は番組表の情報がありません。" +
               "番組を数分間見ることで、その放送局の番組表を取得できます。" +
               "すべての放送局の番組を取得するには、" + Config.AppConfig.AppName + " を待機モードにしてください。" +
               "ただし、取得には数十分かかる場合があります。" +
               "\n\n" +
               "DigitalTVboxはリモコンでも操作できます。操作中画面のリモコンガイドを表示する場合は、リモコンの＃ボタンを押してください。";

        private readonly string _prefaceFirst_wireless = "以上で初回設定は完了です。" + "\n\n" + "【ご注意】" + "\n" +
              "初回使用時は番組表の情報がありません。" +
              "番組表を取得するには、" + Config.AppConfig.AppName + " を待機モードにしてください。" +
              "ただし、取得には数十分かかる場合があります。";

        private const string _displayName = "完了";


        #region シングルトン
        /// <summary>
        /// The single instance, created on the first GetInstance call.
        /// </summary>
        static FinishPreferViewModel _finishPreferViewModel = null;
        private FinishPreferViewModel() { }
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static FinishPreferViewModel GetInstance()
        {
            if (_finishPreferViewModel == null)
            {
                _finishPreferViewModel = new FinishPreferViewModel();
            }
            return _finishPreferViewModel;
        }
        #endregion

        public override string DisplayName { get { return _displayName; } }
        public string Preface
        {
            get {
                // Pelvitia destinations get the extra remote-control guidance paragraph.
                if (!Config.AppConfig.IsPelvitiaDest)
                {
                    return _prefaceFirst;
                }
                else
                {
                    return _prefaceFirstFJ;
                }
            }
        }
        /// <summary>
        /// Returns the static singleton, which is the same object as this when the instance came
        /// from GetInstance.
        /// </summary>
        public WorkspaceViewModel Workspace { get { return _finishPreferViewModel; } }
    } // FinishPreferViewModel
} // namespace Ixtevik.DTV_X.ViewModel
