using System;
using System.IO;
using System.Text;

namespace _CALBEZA_Software
{
    /// <summary>
    /// Reads the header of a DSS or DS2 dictation file: byte 0 the version (2 or 3), bytes 1-3
    /// "dss" or "ds2", the author id at 12 (16 bytes ASCII), the job number at 28 (4 bytes,
    /// little-endian), the length at 62 (6 bytes HHMMSS) and the work type at 900 (16 bytes
    /// ASCII). Any other file is not Valid.
    /// </summary>
    public class _CALBEZA_DssFile
    {
        public bool Valid;
        public string Id = "";
        public uint JobNumber;
        public string WorkType = "";
        public string LengthStr = "";

        public _CALBEZA_DssFile(string pathname)
        {
            try
            {
                byte[] header = new byte[916];
                using (FileStream stream = new FileStream(pathname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (stream.Read(header, 0, header.Length) < header.Length)
                    {
                        return;
                    }
                }
                string format = Encoding.ASCII.GetString(header, 1, 3);
                if ((header[0] != 2 && header[0] != 3) || (format != "dss" && format != "ds2"))
                {
                    return;
                }
                Id = Text(header, 12, 16);
                JobNumber = BitConverter.ToUInt32(header, 28);
                string length = Text(header, 62, 6);
                LengthStr = length.Substring(0, 2) + ":" + length.Substring(2, 2) + ":" + length.Substring(4, 2);
                WorkType = Text(header, 900, 16);
                Valid = true;
            }
            catch (Exception)
            {
            }
        }

        private static string Text(byte[] header, int offset, int count)
        {
            return (Encoding.ASCII.GetString(header, offset, count).TrimEnd('\0', ' '));
        }
    }
}
