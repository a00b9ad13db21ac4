// Stands in for the maker's common library (Ixtevik.Common), which is not in this tree:
// the logger interface the view models' AppTraceWrapper implements and the WebSocket server logs through.
namespace Ixtevik.Common
{
    public interface IPixLogger
    {
        void Debug(string message, string category);

        void Info(string message, string category);

        void Error(string message, string category);

        void Warn(string message, string category);

        void Fatal(string message, string category);
    }
}
