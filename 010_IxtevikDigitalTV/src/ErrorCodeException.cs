using System;

namespace Ixtevik.ErrorHandling
{
    /// <summary>
    /// Exception carrying an SDK error message (see IWritingControl.DownloadKeyPatch)
    /// </summary>
    public class ErrorCodeException : Exception
    {
        public ErrorCodeException(string message)
            : base(message)
        {
        }
    }
}
