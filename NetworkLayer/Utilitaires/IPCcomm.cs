/*
 * Carries text messages between processes over a named pipe on the local machine: SendMsg is a
 * one-way client, and an IPCcomm instance is the listening server. A message is everything a
 * client writes between connecting and closing its end, decoded as UTF-8. The server runs a cycle:
 * it waits for a connection, chains asynchronous reads that append to a shared builder, raises
 * ReceivedMsg on a new thread once the client closes, then disconnects and waits again. Only one
 * client is served at a time, so only one read chain uses the builder and decoder at once; Dispose
 * ends the cycle.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using logger;

namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// Permet la communication IPC asynchrone entre process
    /// </summary>
    public class IPCcomm : IDisposable
    {
        /// <summary>
        /// Permet d'envoyer un message mono sens
        /// </summary>
        /// <param name="pipeName"></param>
        /// <param name="msg"></param>
        public static void SendMsg(string pipeName,string msg)
        {
            using(NamedPipeClientStream pipeClient = new NamedPipeClientStream(".",pipeName,PipeDirection.Out))
            {
                // Connect waits up to 10000 ms for a server with this name and throws if none
                // accepts in time. Disposing the client afterwards closes its end, which is what
                // marks the end of the message for the server.
                pipeClient.Connect(10000) ;
                byte[] data = Encoding.UTF8.GetBytes(msg) ;
                pipeClient.Write(data,0,data.Length) ;
            }
        }

        /// <summary>
        /// Permet de spécifier un message
        /// </summary>
        public class ReceivedMsgArgs
        {
            /// <summary>
            /// Le message textuel
            /// </summary>
            public readonly string Message ;

            internal ReceivedMsgArgs(string msg)
            {
                Message = msg ;
            }

            /// <summary>
            /// ToString
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return Message ;
            }
        }

        /// <summary>
        /// Event de réception de message
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        public delegate void ReceivedMsgEventHandler(IPCcomm source,ReceivedMsgArgs args);

        /// <summary>
        /// Handler d'event de reception de message
        /// </summary>
        public event ReceivedMsgEventHandler ReceivedMsg ;

        /// <summary>
        /// constructeur d'un pipe de lecture
        /// </summary>
        /// <param name="name"></param>
        public IPCcomm(ULog logs,string name)
        {
            _Logs = logs ;
            // Allowing a single server instance means one connection at a time; creating another
            // server with the same name while this one is open fails.
            _Pipe = new NamedPipeServerStream(name,PipeDirection.In,1,PipeTransmissionMode.Byte,PipeOptions.Asynchronous);

            _WaitForConnection() ;
        }

        private void _WaitForConnection()
        {
            // Working on a local copy keeps the callback tied to this stream even after Dispose
            // clears _Pipe.
            NamedPipeServerStream theServerPipeStream = _Pipe ;
            if (theServerPipeStream != null)
            {
                try
                {
                    theServerPipeStream.BeginWaitForConnection(delegate(IAsyncResult stateObj)
                                                                  {
                                                                      try
                                                                      {
                                                                          theServerPipeStream.EndWaitForConnection(stateObj) ;
                                                                          _ReadMsg() ;
                                                                      }
                                                                      catch(Exception e)
                                                                      {
                                                                          // A null _Pipe means Dispose closed the pipe, so the
                                                                          // exception this causes is expected and is not
                                                                          // logged.
                                                                          if (_Pipe != null)
                                                                          {
                                                                              _Logs.Warning(e) ;
                                                                          }
                                                                      }
                                                                  },null) ;
                }
                catch (Exception e)
                {
                    if (_Pipe != null)
                    {
                        _Logs.Warning(e) ;
                        // If waiting cannot even begin, the instance disposes itself and stops
                        // listening.
                        Dispose() ;
                    }
                }
            }
        }

        private StringBuilder _CurrentMsg = new StringBuilder() ;
        private Decoder _CurrentDecoder = Encoding.UTF8.GetDecoder() ;
        private void _ReadMsg()
        {
            NamedPipeServerStream theServerPipeStream = _Pipe ;
            byte[] recvBuffer = new byte[1024] ;
            try
            {
                // The message is read 1024 bytes at a time until the client closes its end; the
                // decoder keeps a UTF-8 character that is split between two reads.
                theServerPipeStream.BeginRead(recvBuffer,0,recvBuffer.Length,objState =>
                {
                    try
                    {
                        int recvd_bytes = theServerPipeStream.EndRead(objState) ;
                        // A positive count means more data may follow, so another read is chained
                        // and this callback ends; zero means the client closed its end.
                        if (recvd_bytes > 0)
                        {
                            char[] chars = new char[recvd_bytes] ;
                            _CurrentMsg.Append(chars,0,_CurrentDecoder.GetChars(recvBuffer,0,recvd_bytes,chars,0)) ;
                            _ReadMsg() ;
                            return ;
                        }
                        // A client that connects and closes without writing leaves the builder
                        // empty, and no event is raised.
                        if (_CurrentMsg.Length > 0)
                        {
                            string msg = _CurrentMsg.ToString() ;
                            // Clearing the builder before the event keeps the next connection's
                            // text separate from this one.
                            _CurrentMsg.Clear() ;

                            ReceivedMsgArgs args = new ReceivedMsgArgs(msg) ;
                            
                            // Copying the delegate first means a subscriber removed at this moment
                            // cannot leave the call on a null.
                            ReceivedMsgEventHandler handler = ReceivedMsg ;
                            if (handler != null)
                            {
                                // Each message gets its own thread, so a slow handler does not
                                // hold up the pipe, and handlers for successive messages may run
                                // at the same time; an exception from a handler is logged instead
                                // of escaping the thread.
                                new Thread(() =>
                                               {
                                                   try
                                                   {
                                                       handler(this,args) ;
                                                   }
                                                   catch (Exception e)
                                                   {
                                                       _Logs.Error(e) ;
                                                   }
                                               }).Start() ;
                            }
                        }
                        // The server end must disconnect from the finished client before it can
                        // accept the next connection.
                        theServerPipeStream.Disconnect() ;
                        _WaitForConnection() ;
                    }
                    catch (Exception e)
                    {
                        if (_Pipe != null)
                        {
                            _Logs.Warning(e) ;
                        }
                    }
                },null);
            }
            catch (Exception e)
            {
                if (_Pipe != null)
                {
                    _Logs.Warning(e) ;
                }
            }
        }

        private NamedPipeServerStream _Pipe ;
        private ULog _Logs ;
        
        /// <summary>
        /// Dispose du pipe
        /// </summary>
        public void Dispose()
        {
            // _Pipe is cleared before closing so that callbacks failing on the closed pipe see
            // null and skip logging. A second call finds null and does nothing, and errors from
            // Close are ignored.
            NamedPipeServerStream thePipe = _Pipe ;
            _Pipe = null ;
            if (thePipe!=null)
            {
                try { thePipe.Close() ; } catch { }
            }
        }
    }
}
