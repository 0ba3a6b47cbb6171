/*
 * Reads a whole file into a byte array, looping until every byte is read, while other processes
 * may keep the file open for reading and writing.
 */
using System;
using System.IO;

namespace CynoNo.Helpers
{
    public static class DocumentHelper
    {
        public static byte[] ReadAllBytes(string path)
        {
            byte[] buffer = null;

            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int index = 0;

                long fileLength = fileStream.Length;

                // Arrays are indexed by int, so files over Int32.MaxValue bytes are rejected. An
                // empty file skips the loop and returns an empty array.
                if (fileLength > Int32.MaxValue)
                    throw new IOException("File too long");

                int count = (int)fileLength;

                buffer = new byte[count];

                while(count > 0)
                {
                    int n = fileStream.Read(buffer, index, count);

                    if (n == 0)
                        throw new InvalidOperationException("End of file reached before expected");

                    index += n;
                    count -= n;
                }
            }

            return buffer;
        }

    }
}
