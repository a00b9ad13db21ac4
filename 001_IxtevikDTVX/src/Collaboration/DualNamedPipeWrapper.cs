/*
 * Sends one XML request over a local named pipe, then reads replies on the same pipe until one
 * carries the matching commandId attribute. Write opens a new connection each time, closing any
 * earlier one, sends the UTF-8 bytes and remembers the commandId. WaitResponse must follow a
 * successful Write: it reads whole messages through ReadMessage and closes the pipe whatever the
 * outcome. The pipe field is the state shared between these calls, so one instance handles one
 * request at a time. Failures are traced and returned as 1 instead of being thrown.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Collaboration
{
    /// <summary>
    /// 名前付きパイプの役割
    /// </summary>
    public enum PipeManagerType
    {
        /// <summary>
        /// 連携サービスへ要求を送り、応答を受け取る側
        /// </summary>
        COLLABORATION_CLIENT,
    }

    /// <summary>
    /// 連携サービスとの名前付きパイプ(要求を書き、同じパイプで応答を読む)
    /// </summary>
    public class DualNamedPipeWrapper
    {
        /// <summary>
        /// 接続・応答の待ち時間(ms)
        /// </summary>
        private const int TIMEOUT = 10000;

        private const string PIPE_PREFIX = @"\\.\pipe\";

        private readonly PipeManagerType type_;
        private readonly string pipeName_;
        /// <summary>
        /// Open only between a successful Write and the end of WaitResponse, and null at every
        /// other time.
        /// </summary>
        private NamedPipeClientStream pipe_;
        /// <summary>
        /// The commandId of the last request sent; WaitResponse looks for it as commandId="N" in
        /// each reply.
        /// </summary>
        private int commandId_;

        /// <param name="type">パイプの役割</param>
        /// <param name="pipeName">パイプ名(\\.\pipe\名前)</param>
        public DualNamedPipeWrapper(PipeManagerType type, string pipeName)
        {
            this.type_ = type;
            // NamedPipeClientStream takes the bare pipe name, so a full path loses its prefix; for
            // example @"\\.\pipe\svc" becomes "svc", and a bare name is kept as it is.
            this.pipeName_ = pipeName.StartsWith(PIPE_PREFIX) ? pipeName.Substring(PIPE_PREFIX.Length) : pipeName;
        }

        /// <summary>
        /// 要求(XML)を送る
        /// </summary>
        /// <param name="commandXml">要求</param>
        /// <param name="commandId">要求のcommandId(応答の照合に使う)</param>
        /// <returns>送れた場合0</returns>
        public int Write(string commandXml, int commandId)
        {
            try
            {
                // Drops any connection left from an earlier request, so each request starts on a
                // new connection.
                this.Close();
                this.pipe_ = new NamedPipeClientStream(".", this.pipeName_, PipeDirection.InOut);
                // Connect throws after 10 s if no server is listening, and the catch turns that
                // into a return of 1.
                this.pipe_.Connect(TIMEOUT);
                // Message read mode can only be set on a connected pipe, so this comes after
                // Connect; it lets ReadMessage use IsMessageComplete to find where each reply
                // ends.
                this.pipe_.ReadMode = PipeTransmissionMode.Message;

                byte[] data = Encoding.UTF8.GetBytes(commandXml);
                this.pipe_.Write(data, 0, data.Length);
                this.pipe_.Flush();
                // Stored only after the write has succeeded. After a failed Write the catch closes
                // the pipe, so WaitResponse returns 1.
                this.commandId_ = commandId;
                return 0;
            }
            catch (Exception ex)
            {
                AppTrace.Error("DualNamedPipeWrapper.Write(" + this.type_ + "): " + ex.ToString(), "[Collaboration]");
                this.Close();
                return 1;
            }
        }

        /// <summary>
        /// Write で送った要求への応答(同じcommandIdのXML)を待つ
        /// </summary>
        /// <param name="response">応答</param>
        /// <returns>受け取れた場合0</returns>
        public int WaitResponse(ref string response)
        {
            // No open pipe means Write was not called or it failed.
            if (this.pipe_ == null)
            {
                return 1;
            }

            try
            {
                // Matching is a plain substring test: for commandId 7 a reply must contain
                // commandId="7", and because of the closing quote commandId="70" does not match.
                // Replies to other commands are read and skipped.
                string commandIdAttribute = "commandId=\"" + this.commandId_ + "\"";
                while (true)
                {
                    string message = this.ReadMessage();
                    // A timeout or a server disconnect ends the wait as a failure.
                    if (message == null)
                    {
                        return 1;
                    }
                    if (message.Contains(commandIdAttribute))
                    {
                        response = message;
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("DualNamedPipeWrapper.WaitResponse(" + this.type_ + "): " + ex.ToString(), "[Collaboration]");
                return 1;
            }
            finally
            {
                // Closing the pipe here makes each Write/WaitResponse pair single use.
                this.Close();
            }
        }

        /// <summary>
        /// 1メッセージ読む(時間切れ・切断はnull)
        /// </summary>
        private string ReadMessage()
        {
            // Collects the pieces of one message, because a message longer than the 4096-byte
            // buffer arrives over several reads.
            MemoryStream message = new MemoryStream();
            byte[] buffer = new byte[4096];
            do
            {
                IAsyncResult result = this.pipe_.BeginRead(buffer, 0, buffer.Length, null, null);
                // Each piece must arrive within 10 s, or the whole message counts as lost.
                if (result.AsyncWaitHandle.WaitOne(TIMEOUT) == false)
                {
                    return null;
                }
                int read = this.pipe_.EndRead(result);
                // Reading zero bytes means the server closed its end.
                if (read == 0)
                {
                    return null;
                }
                message.Write(buffer, 0, read);
            }
            while (this.pipe_.IsMessageComplete == false);

            // Decoding happens only once the whole message is in, so a multi-byte UTF-8 character
            // split across two reads stays intact.
            return Encoding.UTF8.GetString(message.ToArray());
        }

        private void Close()
        {
            if (this.pipe_ != null)
            {
                this.pipe_.Dispose();
                this.pipe_ = null;
            }
        }
    }
}
