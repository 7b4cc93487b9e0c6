using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Connectionless port: each call makes its own HTTP or FTP request to the given host, so open,
    /// close and flush have nothing to do.
    /// </summary>
    public class GenericEthernet:
        CommunicationPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.Ethernet;
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Generic;
        public const String INTERFACE_CHANNEL = "Web";

        public class HttpRequestEvent:
            TimeEvent
        {
            public IPAddress Host
            {
                get;
                private set;
            }

            public String Text
            {
                get;
                private set;
            }

            internal HttpRequestEvent(GenericEthernet port, IPAddress host, String text):
                base(port)
            {
                Host = host;
                Text = text;
            }

            public override String ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Text);
            }
        }

        public class HttpResponseEvent:
            TimeEvent
        {
            public IPAddress Host
            {
                get;
                private set;
            }

            public String Text
            {
                get;
                private set;
            }

            internal HttpResponseEvent(GenericEthernet port, IPAddress host, String text):
                base(port)
            {
                Host = host;
                Text = text;
            }

            public override String ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Text);
            }
        }

        public class FtpUploadProgressEvent:
            TimeEvent
        {
            public IPAddress Host
            {
                get;
                private set;
            }

            public String Path
            {
                get;
                private set;
            }

            public Int32 Progress
            {
                get;
                private set;
            }

            internal FtpUploadProgressEvent(GenericEthernet port, IPAddress host, String path, Int32 progress):
                base(port)
            {
                Host = host;
                Path = path;
                Progress = progress;
            }

            public override String ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Path, Progress);
            }
        }

        public class FtpDownloadProgressEvent:
            TimeEvent
        {
            public IPAddress Host
            {
                get;
                private set;
            }

            public String Path
            {
                get;
                private set;
            }

            public Int32 Progress
            {
                get;
                private set;
            }

            internal FtpDownloadProgressEvent(GenericEthernet port, IPAddress host, String path, Int32 progress):
                base(port)
            {
                Host = host;
                Path = path;
                Progress = progress;
            }

            public override String ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Path, Progress);
            }
        }

        private Action<HttpRequestEvent> onHttpRequest = new Action<HttpRequestEvent>(a => { });

        private Action<HttpResponseEvent> onHttpResponse = new Action<HttpResponseEvent>(a => { });

        private Action<FtpUploadProgressEvent> onFtpUploadProgress = new Action<FtpUploadProgressEvent>(a => { });

        private Action<FtpDownloadProgressEvent> onFtpDownloadProgress = new Action<FtpDownloadProgressEvent>(a => { });

        public GenericEthernet():
            base(CommunicationPortInterfaceType.Ethernet, CommunicationPortInterfaceVendor.Generic, INTERFACE_CHANNEL)
        {
        }

        /// <summary>
        /// Accepts exactly three words: the type name, the vendor name and "Web", in that order and
        /// with matching case.
        /// </summary>
        public static Boolean TryParse(String s, out GenericEthernet result)
        {
            result = null;
            {
                String[] splits = Strings.GetWords(s);
                if (splits.Length == 3 &&
                    splits[0] == CommunicationPortInterfaceType.Ethernet.ToString() &&
                    splits[1] == CommunicationPortInterfaceVendor.Generic.ToString() &&
                    splits[2] == INTERFACE_CHANNEL.ToString())
                {
                    result = new GenericEthernet();
                }
            }
            return result != null;
        }

        protected override void OpenPort()
        {
        }

        protected override void ClosePort()
        {
        }

        protected override void FlushPort()
        {
        }

        public String HttpQuery(IPAddress host, String query)
        {
            try
            {
                WebRequest request = WebRequest.Create(String.Format("http://{0}/{1}",
                    host.ToString(), query.Replace('\\', '/').TrimStart('/')));
                request.Timeout = 5000;
                using (WebResponse response = request.GetResponse())
                {
                    // Both events are raised only once a response arrived, so a failed query
                    // raises neither. The request event carries the path and query as sent, not
                    // the host name.
                    onHttpRequest(new HttpRequestEvent(this, host, request.RequestUri.PathAndQuery));
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        reader.BaseStream.ReadTimeout = 5000;
                        String result = reader.ReadToEnd();
                        onHttpResponse(new HttpResponseEvent(this, host, result));
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure is reported as one localized error naming the host, with the cause
                // as the inner exception.
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.HttpQueryFailed, host), e);
            }
        }

        public event Action<HttpRequestEvent> OnHttpRequest
        {
            add
            {
                // Same compare-and-swap loop as the other events.
                Action<HttpRequestEvent> initial, computed;
                do
                {
                    initial = onHttpRequest;
                    computed = (Action<HttpRequestEvent>) Delegate.Combine(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onHttpRequest, computed, initial));
            }
            remove
            {
                Action<HttpRequestEvent> initial, computed;
                do
                {
                    initial = onHttpRequest;
                    computed = (Action<HttpRequestEvent>) Delegate.Remove(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onHttpRequest, computed, initial));
            }
        }

        public event Action<HttpResponseEvent> OnHttpResponse
        {
            add
            {
                Action<HttpResponseEvent> initial, computed;
                do
                {
                    initial = onHttpResponse;
                    computed = (Action<HttpResponseEvent>) Delegate.Combine(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onHttpResponse, computed, initial));
            }
            remove
            {
                Action<HttpResponseEvent> initial, computed;
                do
                {
                    initial = onHttpResponse;
                    computed = (Action<HttpResponseEvent>) Delegate.Remove(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onHttpResponse, computed, initial));
            }
        }

        public void FtpUploadFile(IPAddress host, String path, Byte[] data)
        {
            try
            {
                // Progress 0 is reported before connecting, so listeners see a start even when the
                // upload then fails.
                onFtpUploadProgress(new FtpUploadProgressEvent(this, host, path, 0));
                Uri uri = new Uri(String.Format("ftp://{0}/{1}", host.ToString(), path.Replace('\\', '/').TrimStart('/')));
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(uri);
                // The outcome and any error of this SIZE request are ignored; the upload goes
                // ahead either way.
                request.Method = "SIZE";
                request.Timeout = 5000;
                try
                {
                    request.GetResponse().Close();
                }
                catch
                {
                }
                // An FtpWebRequest cannot be reused after its response was obtained, so STOR needs
                // a new request.
                request = (FtpWebRequest) WebRequest.Create(uri);
                request.Method = "STOR"; // Upload file.
                request.Timeout = 5000;
                request.ReadWriteTimeout = 5000;
                using (Stream stream = request.GetRequestStream())
                {
                    // buffer counts bytes still to write, sent in chunks of at most 4096. E.g.
                    // 10000 bytes go as 4096, 4096, 1808 with progress 40, 81, 100.
                    Int32 buffer = data.Length;
                    do
                    {
                        // For empty data the loop runs once, writes nothing and reports 100
                        // without dividing by zero.
                        Int32 count = Math.Min(buffer, 4096);
                        stream.Write(data, data.Length - buffer, count);
                        buffer -= count;
                        // (written * 100) is computed in Int64, so it does not overflow for
                        // large files.
                        onFtpUploadProgress(new FtpUploadProgressEvent(this, host, path, data.Length == 0 ? 100 : (Int32) ((Int64) (data.Length - buffer)*100/data.Length)));
                    } while (buffer > 0);
                }
            }
            catch (Exception e)
            {
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.FtpUploadFileFailed, host), e);
            }
        }

        public event Action<FtpUploadProgressEvent> OnFtpUploadProgress
        {
            add
            {
                Action<FtpUploadProgressEvent> initial, computed;
                do
                {
                    initial = onFtpUploadProgress;
                    computed = (Action<FtpUploadProgressEvent>) Delegate.Combine(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onFtpUploadProgress, computed, initial));
            }
            remove
            {
                Action<FtpUploadProgressEvent> initial, computed;
                do
                {
                    initial = onFtpUploadProgress;
                    computed = (Action<FtpUploadProgressEvent>) Delegate.Remove(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onFtpUploadProgress, computed, initial));
            }
        }

        public Byte[] FtpDownloadFile(IPAddress host, String path)
        {
            try
            {
                onFtpDownloadProgress(new FtpDownloadProgressEvent(this, host, path, 0));
                Uri uri = new Uri(String.Format("ftp://{0}/{1}", host.ToString(), path.Replace('\\', '/').TrimStart('/')));
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(uri);
                request.Method = "SIZE";
                Byte[] result;
                // The SIZE reply fixes the buffer length, so the file must not change between the
                // two requests.
                using (WebResponse length = request.GetResponse())
                    result = new Byte[length.ContentLength];
                // RETR needs a new request because the SIZE request was already used.
                request = (FtpWebRequest) WebRequest.Create(uri);
                request.Method = "RETR";
                request.Timeout = 5000;
                request.ReadWriteTimeout = 5000;
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    Int32 buffer = result.Length;
                    do
                    {
                        // Read may return fewer bytes than asked, so the offset advances by what
                        // was actually read.
                        Int32 count = stream.Read(result, result.Length - buffer, Math.Min(buffer, 4096));
                        // If the stream ends early, the array is returned with its unfilled tail
                        // left zero. A zero-length file stops here before the progress division.
                        if (count <= 0)
                            break;
                        buffer -= count;
                        // E.g. a 10000-byte file read in 4096-byte chunks reports 40, 81, 100.
                        onFtpDownloadProgress(new FtpDownloadProgressEvent(this, host, path, (Int32) ((Int64) (result.Length - buffer)*100/result.Length)));
                    } while (buffer > 0);
                    return result;
                }
            }
            catch (Exception e)
            {
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.FtpDownloadFileFailed, host), e);
            }
        }

        public event Action<FtpDownloadProgressEvent> OnFtpDownloadProgress
        {
            add
            {
                Action<FtpDownloadProgressEvent> initial, computed;
                do
                {
                    initial = onFtpDownloadProgress;
                    computed = (Action<FtpDownloadProgressEvent>) Delegate.Combine(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onFtpDownloadProgress, computed, initial));
            }
            remove
            {
                Action<FtpDownloadProgressEvent> initial, computed;
                do
                {
                    initial = onFtpDownloadProgress;
                    computed = (Action<FtpDownloadProgressEvent>) Delegate.Remove(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onFtpDownloadProgress, computed, initial));
            }
        }

        public void FtpDeleteFile(IPAddress host, String path)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(String.Format("ftp://{0}/{1}",
                    host.ToString(), path.Replace('\\', '/').TrimStart('/')));
                request.Method = "DELE";
                request.Timeout = 5000;
                request.GetResponse().Close();
            }
            catch (Exception e)
            {
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.FtpDeleteFileFailed, host), e);
            }
        }

        public String[] FtpListDirectory(IPAddress host, String directory)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(String.Format("ftp://{0}/{1}",
                    host.ToString(), directory.Replace('\\', '/').TrimStart('/')));
                // Lines are returned as the server formats them, not parsed into names.
                request.Method = "LIST";
                request.Timeout = 5000;
                List<String> result = new List<String>();
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    // A listing that stalls for 5 s fails as a whole; partial lines are discarded.
                    reader.BaseStream.ReadTimeout = 5000;
                    while (!reader.EndOfStream)
                        result.Add(reader.ReadLine());
                }
                return result.ToArray();
            }
            catch (Exception e)
            {
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.FtpListDirectoryFailed, host), e);
            }
        }

        public void FtpMakeDirectory(IPAddress host, String directory)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(String.Format("ftp://{0}/{1}",
                    host.ToString(), directory.Replace('\\', '/').TrimStart('/')));
                request.Method = "MKD";
                request.Timeout = 5000;
                request.GetResponse().Close();
            }
            catch (Exception e)
            {
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.FtpMakeDirectoryFailed, host), e);
            }
        }

        public void FtpRemoveDirectory(IPAddress host, String directory)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(String.Format("ftp://{0}/{1}",
                    host.ToString(), directory.Replace('\\', '/').TrimStart('/')));
                request.Method = "RMD";
                request.Timeout = 5000;
                request.GetResponse().Close();
            }
            catch (Exception e)
            {
                throw new ErrorInfo(Localizer.GetString(GenericEthernetErrorCode.FtpRemoveDirectoryFailed, host), e);
            }
        }

        /// <summary>
        /// Each listener gets this port's HTTP and FTP events in addition to the base events.
        /// </summary>
        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);
            OnHttpRequest += listener.OnEvent;
            OnHttpResponse += listener.OnEvent;
            OnFtpUploadProgress += listener.OnEvent;
            OnFtpDownloadProgress += listener.OnEvent;
        }

        /// <summary>
        /// Removes the same handlers Subscribe added; a listener never subscribed leaves the
        /// delegates unchanged.
        /// </summary>
        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);
            OnHttpRequest -= listener.OnEvent;
            OnHttpResponse -= listener.OnEvent;
            OnFtpUploadProgress -= listener.OnEvent;
            OnFtpDownloadProgress -= listener.OnEvent;
        }

        /// <summary>
        /// True if any interface of type Ethernet is up. Adapters of other types, such as wireless
        /// or GigabitEthernet, do not count.
        /// </summary>
        public static Boolean IsAvailable()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            return Array.Exists(interfaces,
                i => i.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
                    i.OperationalStatus == OperationalStatus.Up);
        }
    }
}
