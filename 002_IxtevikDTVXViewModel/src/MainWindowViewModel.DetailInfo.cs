/*
 * Creates the program detail panel's view model on first access, with this main view model as its
 * owner, and returns that same instance on every later access.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    public partial class MainWindowViewModel
    {
        private DetailInfoWindowViewModel m_detailInfoWindowViewModel;

        /// <summary>
        /// 番組詳細パネルのビューモデル (初めて使うときに作る)
        /// </summary>
        public DetailInfoWindowViewModel DetailInfoWindowViewModel
        {
            get
            {
                if (m_detailInfoWindowViewModel == null)
                {
                    m_detailInfoWindowViewModel = new DetailInfoWindowViewModel(this);
                }
                return m_detailInfoWindowViewModel;
            }
        }
    }
}
