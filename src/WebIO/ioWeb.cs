using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Text;

namespace WebIO
{
    class ByteArgs : EventArgs
    {
        private int _downloaded;
        private int _total;

        public int downloaded
        {
            get { return _downloaded; }
            set { _downloaded = value; }
        }

        public int total
        {
            get { return _total; }
            set { _total = value; }
        }
    }

    delegate void BytesDownloadedEventHandler(ByteArgs e);

    class webdata
    {
        public static string ErrorMessage = "";
        public static bool Abort = false;
        public static int chunkSize = 1024;

        public static event BytesDownloadedEventHandler bytesDownloaded;

        //************************************************************************

        public static string readFromWeb(string URL, string file)
        {
            WebResponse webResponse = null;
            try
            {
                byte[] data = new byte[0];
                WebRequest webRequest = WebRequest.Create(URL + file);
                webResponse = webRequest.GetResponse();
                Stream readStream = webResponse.GetResponseStream();
                byte[] chunk = new byte[chunkSize];
                int total = (int)webResponse.ContentLength;

                ByteArgs args = new ByteArgs();
                args.downloaded = 0;
                args.total = total;
                int downloaded;
                MemoryStream mStr = new MemoryStream();

                while (!Abort)
                {
                    downloaded = readStream.Read(chunk, 0, chunk.Length);

                    if (downloaded == 0)
                    {
                        args.downloaded = total;
                        args.total = total;
                        break;
                    }

                    mStr.Write(chunk, 0, downloaded);
                    Application.DoEvents();
                    args.downloaded += downloaded;
                    args.total = total;
                }

                data = mStr.ToArray();
                readStream.Close();
                mStr.Close();

                if (Abort)
                {
                    ErrorMessage = "Aborted";
                    return "";
                }

                return System.Text.Encoding.Default.GetString(data);
            }
            catch(Exception ex)
            {
                ErrorMessage = ex.Message;
                return "";
            }
            finally
            {
                if (webResponse != null) webResponse.Close();
            }
        }



        //************************************************************************

        public static bool downloadFromWeb(string URL, string file, string targetFolder)
        {
            WebResponse webResponse = null;
            try
            {
                byte[] data = new byte[0];
                WebRequest webRequest = WebRequest.Create(URL + file);
                webResponse = webRequest.GetResponse();
                Stream readStream = webResponse.GetResponseStream();
                byte[] chunk = new byte[chunkSize];
                int total = (int)webResponse.ContentLength;

                ByteArgs args = new ByteArgs();
                args.downloaded = 0;
                args.total = total;

                if (bytesDownloaded != null) bytesDownloaded(args);

                int downloaded;
                MemoryStream mStr = new MemoryStream();

                while (!Abort)
                {
                    downloaded = readStream.Read(chunk, 0, chunk.Length);

                    if (downloaded == 0)
                    {
                        args.downloaded = total;
                        args.total = total;
                        if (bytesDownloaded != null) bytesDownloaded(args);
                        break;
                    }

                    mStr.Write(chunk, 0, downloaded);
                    Application.DoEvents();
                    args.downloaded += downloaded;
                    args.total = total;
                    if (bytesDownloaded != null) bytesDownloaded(args);
                }

                data = mStr.ToArray();
                readStream.Close();
                mStr.Close();

                if (!Abort)
                {
                    Sleep(100);
                    using (FileStream fstr = new FileStream(targetFolder + file, FileMode.Create))
                    {
                        fstr.Write(data, 0, data.Length);
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (webResponse != null) webResponse.Close();
            }
        }

        //************************************************************************

        public static void Sleep(int milliseconds)
        {
            for (int i = 0; i < milliseconds; i++)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();
            }
        }
    }
}
