using System.Linq;
using Ixtevik.Install.Common;
using Ixtevik.Install.Platform;

namespace Ixtevik.Install.Install
{
    /// <summary>
    /// Drivers never report another product; board status is only stored here and is not read by
    /// the shown code.
    /// </summary>
    abstract class DriverInstaller : BaseInstaller
    {
        /// <summary>
        /// Status value from driver.
        /// </summary>
        protected BoardStatus status;

        public BoardStatus BoardStatus
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistOtherProduct()
        {
            // No check for other product in driver.
            return false;
        }
    }
}
