/*
 * Master-detail page whose master and detail are set through setMaster and setDetail; the master
 * always gets the title "_MASTER_", and the detail's Parent is cleared before it is attached.
 */
using Xamarin.Forms;

namespace ObleLix.Forms.Navigators
{
	public class MDform: MasterDetailPage, IMaster
	{

        protected ContentPage masterpage;

        internal MDform() : base()
        {
            this.MasterBehavior = MasterBehavior.Default;
        }
		
		internal void setMaster(Page _contentMaster)
        {
            _contentMaster.Title = "_MASTER_";
            Master = _contentMaster;
        }

        internal void setDetail(Page _detailPage)
        {
            _detailPage.Parent = null;
            Detail = _detailPage;
        }

        public bool IsMasterPage
        {
            get
            {
                return true;
            }
        }
    }
	
}
