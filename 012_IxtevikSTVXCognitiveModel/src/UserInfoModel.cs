/*
 * Holds the user's ID and area code as change-notifying properties. The ID is copied once from a
 * UserInfoManager at construction, and the area code is filled in whenever the Facade event
 * dispatcher reports that device detection is complete and the area-code lookup succeeds. The
 * manager is owned and disposed by this model.
 */
using Ixtevik.Common;
using Ixtevik.MvvmToolkit.EventListeners;
using System;

namespace Ixtevik.STVXCognitive.Model
{
    /// <summary>
    /// ユーザー情報モデルクラス
    /// </summary>
    public class UserInfoModel : FunctionModel
    {
        #region フィールド
        //================================================
        string _userId;
        uint _areaCode;

        /// <summary>
        /// Created in the constructor and released in Dispose before the base.
        /// </summary>
        UserInfoManager _userInfo;
        #endregion

        public UserInfoModel(ModelRoot modelRoot) : base(modelRoot)
        {
            _userInfo = new UserInfoManager();
            // The add and remove lambdas let the listener attach now and detach when
            // CompositeDisposable is disposed.
            CompositeDisposable.Add(new EventListener<EventHandler<EventArgs>>(
                arg => Adapters.Facade.EventDispatcher.DeviceDetectionComplete += arg,
                arg => Adapters.Facade.EventDispatcher.DeviceDetectionComplete -= arg,
                EventDispatcher_DeviceDetectionComplete));

            // Set through the setter so a change is raised; later changes inside the manager are
            // not reflected here.
            UserId = _userInfo.UserId;
        }


        #region プロパティ
        //================================================
        public override void Dispose()
        {
            // Released before the base so the manager goes away together with the subscription.
            _userInfo?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// 地域コードを取得する
        /// </summary>
        public uint AreaCode
        {
            get
            {
                return _areaCode;
            }
            set
            {
                SetProperty(ref _areaCode, value);
            }
        }

        /// <summary>
        /// ユーザーＩＤを取得／設定する
        /// </summary>
        public string UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                SetProperty(ref _userId, value);
            }
        }
        #endregion

        #region ＰＰＭイベントハンドラ
        //================================================
        private void EventDispatcher_DeviceDetectionComplete(object sender, EventArgs e)
        {
            UInt32 uiCode = 0;
            // When the lookup fails, AreaCode keeps its previous value, which is 0 until a lookup
            // first succeeds.
            if (Adapters.Facade.Current.GetAreaCode(out uiCode))
            {
                this.AreaCode = uiCode;
            }
        }
        #endregion
    }
}
