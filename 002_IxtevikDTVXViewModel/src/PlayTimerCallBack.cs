/*
 * Defines a void callback signature that receives a System.Threading WaitHandle.
 */
using System.Threading;

namespace Ixtevik.DTV_X.ViewModel
{
    public delegate void PlayTimerCallBack(WaitHandle waitHandle);
}
