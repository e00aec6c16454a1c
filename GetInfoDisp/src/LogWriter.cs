using System.IO;
using System.Text;

namespace GetInfoDisp
{
    /// <summary>
    /// Console writer that appends to a log file, and also passes the text to inner when one is
    /// given. The file is opened for each write, so no handle stays open between writes. Writes
    /// from several threads are serialised, so each line stays whole.
    /// </summary>
    public class LogWriter : TextWriter
    {
        private readonly string path;
        private readonly TextWriter inner;
        private readonly object sync = new object();

        public LogWriter(string path, TextWriter inner)
        {
            this.path = path;
            this.inner = inner;
        }

        public override Encoding Encoding
        {
            get { return new UTF8Encoding(false); }
        }

        public override void Write(char value)
        {
            Write(value.ToString());
        }

        public override void Write(char[] buffer, int index, int count)
        {
            Write(new string(buffer, index, count));
        }

        public override void Write(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            lock (sync)
            {
                File.AppendAllText(path, value, Encoding);
                if (inner != null)
                {
                    inner.Write(value);
                }
            }
        }

        public override void WriteLine(string value)
        {
            Write(value + NewLine);
        }
    }
}
