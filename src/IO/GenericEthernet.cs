using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.IO;

using Selvinex.Common;

namespace Selvinex.IO
{
    public class GenericEthernet : CommunicationPort
    {
        /// <summary>
        /// The port type of an Ethernet interface.
        /// </summary>
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.Ethernet;

        /// <summary>
        /// The port vendor of a generic interface.
        /// </summary>
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Generic;

        /// <summary>
        /// The port channel of a web interface.
        /// </summary>
        public const string INTERFACE_CHANNEL = "Web";

        #region Events

        /// <summary>
        /// An HTTP query event.
        /// </summary>
        public class HttpRequestEvent : TimeEvent
        {
            public IPAddress Host { get; private set; }

            /// <summary>
            /// For a request, this is the path and query actually sent, taken from the request URI
            /// after the slashes have been rewritten.
            /// </summary>
            public string Text { get; private set; }

            /// <summary>
            /// Internal, so only the port creates these events. The port itself is passed on to
            /// TimeEvent as the source.
            /// </summary>
            internal HttpRequestEvent(GenericEthernet port, IPAddress host, string text) : base(port)
            {
                Host = host;

                Text = text;
            }

            public override string ToString()
            {
                // Strings.WordSequence joins the base event text, Host and Text, in that order.
                // The other event types follow the same pattern with their own fields.
                return Strings.WordSequence(base.ToString(), Host, Text);
            }
        }

        /// <summary>
        /// An HTTP response event.
        /// </summary>
        public class HttpResponseEvent : TimeEvent
        {
            public IPAddress Host { get; private set; }
            /// <summary>
            /// For a response, this is the whole body decoded as UTF-8, the same text that
            /// HttpQuery returns.
            /// </summary>
            public string Text { get; private set; }

            internal HttpResponseEvent(GenericEthernet port, IPAddress host, string text) : base(port)
            {
                Host = host;

                Text = text;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Text);
            }
        }

        /// <summary>
        /// An FTP client upload progress event.
        /// </summary>
        public class FtpUploadProgressEvent : TimeEvent
        {
            public IPAddress Host { get; private set; }

            /// <summary>
            /// The path exactly as the caller passed it, before backslashes are rewritten.
            /// </summary>
            public string Path { get; private set; }
            /// <summary>
            /// A percentage from 0 to 100. It is 0 before any transfer, then one value follows each
            /// chunk of up to 4096 bytes.
            /// </summary>
            public int Progress { get; private set; }

            internal FtpUploadProgressEvent(GenericEthernet port, IPAddress host, string path, int progress) : base(port)
            {
                Host = host;

                Path = path;
                Progress = progress;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Path, Progress);
            }
        }

        /// <summary>
        /// An FTP client download progress event.
        /// </summary>
        public class FtpDownloadProgressEvent : TimeEvent
        {
            public IPAddress Host { get; private set; }
            /// <summary>
            /// As for uploads, this is the caller's path unchanged.
            /// </summary>
            public string Path { get; private set; }
            /// <summary>
            /// The percentage of the size announced by the server beforehand that has arrived so
            /// far.
            /// </summary>
            public int Progress { get; private set; }

            internal FtpDownloadProgressEvent(GenericEthernet port, IPAddress host, string path, int progress) : base(port)
            {
                Host = host;

                Path = path;
                Progress = progress;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Host, Path, Progress);
            }
        }

        /// <summary>
        /// An HTTP query event listener.
        /// </summary>
        public event Action<HttpRequestEvent> OnHttpRequest = delegate { };

        /// <summary>
        /// An HTTP response event listener.
        /// </summary>
        public event Action<HttpResponseEvent> OnHttpResponse = delegate { };

        /// <summary>
        /// An FTP client upload progress listener.
        /// </summary>
        public event Action<FtpUploadProgressEvent> OnFtpUploadProgress = delegate { };

        /// <summary>
        /// An FTP client download progress listener.
        /// </summary>
        public event Action<FtpDownloadProgressEvent> OnFtpDownloadProgress = delegate { };

        #endregion

        /// <summary>
        /// The type, vendor and channel passed to the base are the same three words that TryParse
        /// expects.
        /// </summary>
        public GenericEthernet() : base(INTERFACE_TYPE, INTERFACE_VENDOR, INTERFACE_CHANNEL) { }

        /// <summary>
        /// Tries to parse a string as an Ethernet port.
        /// </summary>
        /// <param name="s">The string to parse as an arbitrary port.</param>
        /// <param name="result">The resulting port is returned here if the parsing was successful.</param>
        /// <returns>True upon success.</returns>
        public static bool TryParse(string s, out GenericEthernet result)
        {
            result = null;

            string[] words = Strings.GetWords(s);

            // Only exactly three words, Ethernet, Generic and Web, in that order and with that
            // case, yield a port. Anything else leaves result null and returns false.
            if (words.Length == 3)
            {
                if (words[0] == CommunicationPortInterfaceType.Ethernet.ToString())
                {
                    if (words[1] == CommunicationPortInterfaceVendor.Generic.ToString() && words[2] == INTERFACE_CHANNEL.ToString())
                    {
                        result = new GenericEthernet();
                    }
                }
            }

            return result != null;
        }

        #region Opening and Closing

        /// <summary>
        /// Nothing is held open between calls, because each HTTP or FTP operation creates and
        /// closes its own request, so these overrides have nothing to do.
        /// </summary>
        protected override void OpenPort() { }

        protected override void ClosePort() { }

        protected override void FlushPort() { }

        #endregion

        #region HTTP Client

        /// <summary>
        /// Executes a GET HTTP query on a specified host.
        /// </summary>
        /// <param name="host">The host to execute the query on.</param>
        /// <param name="query">The HTTP GET query.</param>
        /// <returns>The result of query request.</returns>
        public string HttpQuery(IPAddress host, string query)
        {
            try
            {
                WebRequest request = WebRequest.Create(string.Format("http://{0}/{1}", host, query.Replace('\\', '/').TrimStart('/')));

                // The 10-second value serves twice: as the request's own timeout for getting a
                // response, and as a deadline, counted from here, for reading the whole body.
                DateTime timeout = DateTime.Now.AddMilliseconds(request.Timeout = 10000);

                using (WebResponse response = request.GetResponse())
                {
                    // The request event is raised only after a response has arrived, so a failed
                    // connection raises none. Every event starts with an empty delegate, so
                    // raising it needs no null check.
                    OnHttpRequest(new HttpRequestEvent(this, host, request.RequestUri.PathAndQuery));

                    using (Stream stream = response.GetResponseStream())
                    {
                        byte[] data = new byte[0];

                        // The body is read in chunks of up to 255 bytes until a read returns zero,
                        // which marks the end of the stream.
                        for (byte[] buffer = new byte[255]; ; )
                        {
                            // Each read is started asynchronously and polled every millisecond so
                            // that the shared deadline can end a stalled read. The
                            // TimeoutException is wrapped by the catch below like any other
                            // failure.
                            IAsyncResult async = stream.BeginRead(buffer, 0, buffer.Length, null, null);

                            while (!async.IsCompleted)
                            {
                                if (timeout < DateTime.Now) { throw new TimeoutException(); }

                                Thread.Sleep(1);
                            }

                            int count = stream.EndRead(async);

                            if (count <= 0) { break; }

                            // The result grows by each chunk. Reads of 255 and then 40 bytes give
                            // 295 bytes, with the second chunk copied to offset 255.
                            Array.Resize(ref data, data.Length + count);
                            Buffer.BlockCopy(buffer, 0, data, data.Length - count, count);
                        }

                        // The body is decoded as UTF-8 whatever charset the server declares.
                        string text = Encoding.UTF8.GetString(data);

                        stream.Close();

                        OnHttpResponse(new HttpResponseEvent(this, host, text));

                        return text;
                    }
                }
            }
            catch (Exception error)
            {
                // Every failure, including the read timeout, leaves as ErrorInfo with the original
                // exception attached as the inner error.
                throw new ErrorInfo(Localizer.GetString(TEXT_HTTP_QUERY_FAILED, host), error);
            }
        }

        #endregion

        #region FTP Client

        /// <summary>
        /// Uploads a file from host computer to a specified host over FTP.
        /// </summary>
        /// <param name="host">The host to upload a file to.</param>
        /// <param name="path">The path to the target file on the host.</param>
        /// <param name="data">The source file content.</param>
        public void FtpUploadFile(IPAddress host, string path, byte[] data)
        {
            try
            {
                // Progress 0 is raised before any network activity, so listeners see the start
                // even when the upload then fails.
                OnFtpUploadProgress(new FtpUploadProgressEvent(this, host, path, 0));

                Uri uri = new Uri(string.Format("ftp://{0}/{1}", host, path.Replace('\\', '/').TrimStart('/')));

                /* retrieve size first */
                {
                    // The size reply is closed unread and any error from it is swallowed, so the
                    // upload below runs whatever this request returns.
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                    request.Method = WebRequestMethods.Ftp.GetFileSize;
                    request.Timeout = 40000;

                    try { request.GetResponse().Close(); } catch { }
                }

                /* then upload file */
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    // The chained assignment gives both the response timeout and the stream read
                    // and write timeout 40 seconds.
                    request.Timeout =
                    request.ReadWriteTimeout = 40000;

                    /* upload file */
                    using (Stream stream = request.GetRequestStream())
                    {
                        int count = data.Length;

                        // A do-while loop, so that an empty array still makes one zero-byte write
                        // and reports 100.
                        do
                        {
                            int chunk_size = Math.Min(count, 4096);

                            // The offset is the array length minus the bytes still to send, so
                            // chunks go out in order from the start.
                            stream.Write(data, data.Length - count, chunk_size);

                            count -= chunk_size;

                            // Example for 10000 bytes: chunks of 4096, 4096 and 1808 report 40, 81
                            // and 100, because integer division rounds down.
                            OnFtpUploadProgress(new FtpUploadProgressEvent(this, host, path, data.Length > 0 ? (int)(((long)(data.Length - count) * 100) / data.Length) : 100));
                        }
                        while (count > 0);

                        stream.Close();
                    }
                }
            }
            catch (Exception error)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FTP_UPLOAD_FILE_FAILED, host), error);
            }
        }

        /// <summary>
        /// Downloads a file from a specified host to host computer over FTP.
        /// </summary>
        /// <param name="host">The host to download a file from.</param>
        /// <param name="path">The path to the target file on the host.</param>
        /// <returns>The content of the downloaded file.</returns>
        public byte[] FtpDownloadFile(IPAddress host, string path)
        {
            try
            {
                OnFtpDownloadProgress(new FtpDownloadProgressEvent(this, host, path, 0));

                Uri uri = new Uri(string.Format("ftp://{0}/{1}", host, path.Replace('\\', '/').TrimStart('/')));

                /* retrieve size first */
                byte[] data;
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                    request.Method = WebRequestMethods.Ftp.GetFileSize;

                    using (WebResponse response = request.GetResponse())
                    {
                        // The ContentLength of the size reply fixes the buffer length, and with it
                        // the total that the progress figures are measured against.
                        data = new byte[response.ContentLength];
                    }
                }

                /* then download file */
                {
                    // A second request is needed because each FtpWebRequest carries only one
                    // method. This one fetches the bytes.
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                    request.Method = WebRequestMethods.Ftp.DownloadFile;
                    request.Timeout =
                    request.ReadWriteTimeout = 40000;

                    /* receive file */
                    using (WebResponse response = request.GetResponse())
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            // count is the number of bytes still expected. Each read lands at
                            // data.Length minus count.
                            int count = data.Length;

                            do
                            {
                                int chunk_size = Math.Min(count, 4096);

                                int received = stream.Read(data, data.Length - count, chunk_size);

                                // The loop also ends if the stream ends before the expected size,
                                // and the bytes not received stay zero in the returned array. For
                                // an empty file, count starts at 0, the zero-length read returns
                                // 0, and the loop ends before any division by the length.
                                if (received <= 0) { break; }

                                count -= received;

                                // Example: 2048 of 8192 bytes received gives 25.
                                OnFtpDownloadProgress(new FtpDownloadProgressEvent(this, host, path, (int)(((long)(data.Length - count) * 100) / data.Length)));
                            }
                            while (count > 0);

                            stream.Close();
                            response.Close();

                            return data;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FTP_DOWNLOAD_FILE_FAILED, host), error);
            }
        }

        /// <summary>
        /// Deletes a file on a specified host over FTP.
        /// </summary>
        /// <param name="host">The host to delete a file on.</param>
        /// <param name="path">The path to the target file on the host.</param>
        public void FtpDeleteFile(IPAddress host, string path)
        {
            try
            {
                // Delete, make directory and remove directory each send one command and close its
                // response. Success means only that no exception was thrown.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}/{1}", host, path.Replace('\\', '/').TrimStart('/')));
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                request.Timeout = 40000;

                request.GetResponse().Close();
            }
            catch (Exception error)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FTP_DELETE_FILE_FAILED, host), error);
            }
        }

        /// <summary>
        /// Executes a directory listing on a specified host over FTP. 
        /// </summary>
        /// <param name="host">The host to list a directory on.</param>
        /// <param name="directory">The path to the target folder on the host.</param>
        /// <returns>Directory listing.</returns>
        public string[] FtpListDirectory(IPAddress host, string directory)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}/{1}", host, directory.Replace('\\', '/').TrimStart('/')));
                // ListDirectoryDetails returns the server's detailed listing, so each entry is a
                // whole line as the server formats it, not just a name.
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                request.Timeout = 40000;

                List<string> names = new List<string>();

                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        // Each read from the listing stream gives up after 40 seconds without
                        // data.
                        reader.BaseStream.ReadTimeout = 40000;

                        while (!reader.EndOfStream)
                        {
                            // Lines are kept in the order the server sends them, with no parsing
                            // or sorting. An empty listing gives an empty array.
                            names.Add(reader.ReadLine());
                        }

                        reader.Close();
                    }

                    response.Close();
                }

                return names.ToArray();
            }
            catch (Exception error)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FTP_LIST_DIRECTORY_FAILED, host), error);
            }
        }

        /// <summary>
        /// Creates a new directory on a specified host over FTP. 
        /// </summary>
        /// <param name="host">The host to create a directory on.</param>
        /// <param name="directory">The target directory on the host.</param>
        public void FtpMakeDirectory(IPAddress host, string directory)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}/{1}", host, directory.Replace('\\', '/').TrimStart('/')));
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                request.Timeout = 40000;

                request.GetResponse().Close();
            }
            catch (Exception error)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FTP_MAKE_DIRECTORY_FAILED, host), error);
            }
        }

        /// <summary>
        /// Deletes a directory on a specified host. 
        /// </summary>
        /// <param name="host">The host to delete a directory on.</param>
        /// <param name="directory">The target directory on the host.</param>
        public void FtpRemoveDirectory(IPAddress host, string directory)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}/{1}", host, directory.Replace('\\', '/').TrimStart('/')));
                request.Method = WebRequestMethods.Ftp.RemoveDirectory;
                request.Timeout = 40000;

                request.GetResponse().Close();
            }
            catch (Exception error)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FTP_REMOVE_DIRECTORY_FAILED, host), error);
            }
        }

        #endregion

        #region Listeners

        /// <summary>
        /// Subscribes a listener for a notifications.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public override void Subscribe(IListener listener)
        {
            // The base port's events are hooked first, then each of the four events here, with the
            // same listener.OnEvent bound to every event type.
            base.Subscribe(listener);

            OnHttpRequest += listener.OnEvent;
            OnHttpResponse += listener.OnEvent;

            OnFtpUploadProgress += listener.OnEvent;
            OnFtpDownloadProgress += listener.OnEvent;
        }

        /// <summary>
        /// Unsubscribes a listener from receiving notifications.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);

            // Removal matches the same listener and method, so one Unsubscribe undoes one
            // Subscribe. A listener subscribed twice receives each event twice until it is
            // unsubscribed twice.
            OnHttpRequest -= listener.OnEvent;
            OnHttpResponse -= listener.OnEvent;

            OnFtpUploadProgress -= listener.OnEvent;
            OnFtpDownloadProgress -= listener.OnEvent;
        }

        #endregion

        /// <summary>
        /// Determines if the port is available.
        /// </summary>
        public static bool IsAvailable()
        {
            // True when at least one wired or Wi-Fi adapter reports Up. Loopback, tunnel and other
            // interface types are ignored, and no host is contacted.
            return Array.Exists(NetworkInterface.GetAllNetworkInterfaces(), i => (
                (i.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                 i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                (i.OperationalStatus == OperationalStatus.Up)));
        }

        /// <summary>
        /// Each text pairs an English and a German message, and {0} receives the host address when
        /// the error is built.
        /// </summary>
        private static readonly LocalizerText TEXT_HTTP_QUERY_FAILED = ("Failed to execute a HTTP query at the host {0}!", "Fehler beim Ausführen einer HTTP-Abfrage am Host {0}!");
        private static readonly LocalizerText TEXT_FTP_UPLOAD_FILE_FAILED = ("Failed to upload a file over FTP to the host {0}!", "Fehler beim Upload einer Datei über FTP zum Host {0}!");
        private static readonly LocalizerText TEXT_FTP_DOWNLOAD_FILE_FAILED = ("Failed to download a file over FTP from the host {0}!", "Fehler beim Download einer Datei über FTP vom Host {0}!");
        private static readonly LocalizerText TEXT_FTP_DELETE_FILE_FAILED = ("Failed to delete a file over FTP at the host {0}!", "Fehler beim Löschen einer Datei über FTP am Host {0}!");
        private static readonly LocalizerText TEXT_FTP_LIST_DIRECTORY_FAILED = ("Failed to list a directory over FTP at the host {0}!", "Fehler beim Auflisten eines Verzeichnisses über FTP am Host {0}!");
        private static readonly LocalizerText TEXT_FTP_MAKE_DIRECTORY_FAILED = ("Failed to create a directory over FTP at the host {0}!", "Fehler beim Erstellen eines Verzeichnisses über FTP am Host {0}!");
        private static readonly LocalizerText TEXT_FTP_REMOVE_DIRECTORY_FAILED = ("Failed to delete a directory over FTP at the host {0}!", "Fehler beim Löschen eines Verzeichnisses über FTP am Host {0}!");
    }
}
