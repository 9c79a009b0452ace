/*
 * Packs a document link's fields, together with edit and delete permissions and a command, into a
 * byte array and restores them from one, for passing between processes. ToByteArray writes each
 * field behind a marker byte: 1 means a null or empty value with nothing after it, and 0 means a
 * value follows. FromByteArray reads the markers and values back in exactly the same order, so the
 * two methods must change together. The top and left fields take no part in either method.
 */
using Galteza.Data.Tables;
using System;
using System.IO;
using System.Text;

namespace Galteza.Data.CustomData
{
    public class DocumentDataForIpc: DocumentLinks
    {
        public bool UserCanEdit { get; set; }
        public bool UserCanDelete { get; set; }
        /// <summary>
        /// Neither ToByteArray nor FromByteArray touches these, so they do not survive a round trip
        /// through the byte array.
        /// </summary>
        public double top;
        public double left;
        public DocumentCommands Command { get; set; }
        /// <summary>
        /// Returns null instead of throwing if any write fails. Example: Soe = "ab" starts the
        /// output with marker 0x00, then the length prefix 0x02 and the two UTF-8 bytes.
        /// </summary>
        public byte[]? ToByteArray()
        {
            try
            {
                using var memoryStream = new MemoryStream();
                // leaveOpen keeps the stream usable after the writer is disposed at the end of
                // this block, and that disposal flushes the writer before the stream is read back.
                using (var writer = new BinaryWriter(memoryStream, System.Text.Encoding.UTF8, leaveOpen: true))
                {
                    writer.Write((byte)(string.IsNullOrEmpty(Soe) ? 1 : 0));
                    if (!string.IsNullOrEmpty(Soe))
                    {
                        writer.Write(Soe);
                    }
                    writer.Write((byte)(RefType1 == null ? 1 : 0));
                    if (RefType1 != null)
                    {
                        writer.Write(RefType1.GetValueOrDefault());
                    }
                    writer.Write((byte)(RefInt1 == null ? 1 : 0));
                    if (RefInt1 != null)
                    {
                        writer.Write(RefInt1.GetValueOrDefault());
                    }
                    writer.Write((byte)(CategoryId == null ? 1 : 0));
                    if (CategoryId != null)
                    {
                        writer.Write(CategoryId.GetValueOrDefault());
                    }
                    // The booleans, the date and the command always carry a 0 marker, so the
                    // reader always goes on to read their value.
                    writer.Write((byte)0);
                    writer.Write(UserCanEdit);
                    writer.Write((byte)0);
                    writer.Write(UserCanDelete);
                    writer.Write((byte)(RefType2 == null ? 1 : 0));
                    if (RefType2 != null)
                    {
                        writer.Write(RefType2.GetValueOrDefault());
                    }
                    writer.Write((byte)(RefInt2 == null ? 1 : 0));
                    if (RefInt2 != null)
                    {
                        writer.Write(RefInt2.GetValueOrDefault());
                    }
                    writer.Write((byte)(string.IsNullOrEmpty(LinkDescription) ? 1 : 0));
                    if (!string.IsNullOrEmpty(LinkDescription))
                    {
                        writer.Write(LinkDescription);
                    }
                    writer.Write((byte)0);
                    // A missing date is sent as 0 ticks.
                    writer.Write(EffDate.HasValue ? EffDate.GetValueOrDefault().Ticks : 0L);
                    writer.Write((byte)0);
                    writer.Write((int)Command);
                }
                memoryStream.Position = 0;
                var retval = new byte[memoryStream.Length];
                memoryStream.ReadExactly(retval, 0, (int)memoryStream.Length);
                return retval;
            }
            catch (Exception _)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false on null input or on any read failure, such as an array that ends too
        /// early; fields assigned before the failure keep their new values.
        /// </summary>
        public bool FromByteArray(byte[] inputArray)
        {
            if (inputArray == null)
            {
                return false;
            }
            try
            {
                using var memoryStream = new MemoryStream();
                memoryStream.Write(inputArray, 0, inputArray.Length);
                memoryStream.Position = 0;
                using var reader = new BinaryReader(memoryStream, System.Text.Encoding.UTF8, leaveOpen: false);
                // A 1 marker gives string.Empty, so a null string sent in comes back as empty, not
                // null.
                Soe = (reader.ReadByte() == 1) ? string.Empty : reader.ReadString();
                // A 1 marker restores null; otherwise RefType1 and RefType2 are read as single
                // bytes and the other nullable numbers as 32-bit integers.
                RefType1 = (reader.ReadByte() != 1) ? reader.ReadByte() : null;
                RefInt1 = (reader.ReadByte() != 1) ? reader.ReadInt32() : null;
                CategoryId = (reader.ReadByte() != 1) ? reader.ReadInt32() : null;
                UserCanEdit = reader.ReadByte() != 1 && reader.ReadBoolean();
                UserCanDelete = reader.ReadByte() != 1 && reader.ReadBoolean();
                RefType2 = (reader.ReadByte() != 1) ? reader.ReadByte() : null;
                RefInt2 = (reader.ReadByte() != 1) ? reader.ReadInt32() : null;
                LinkDescription = (reader.ReadByte() == 1) ? string.Empty : reader.ReadString();
                var effDateTicks = (reader.ReadByte() == 1) ? 0L : reader.ReadInt64();
                // With 0 ticks EffDate is not assigned at all, so an object that is reused keeps
                // its earlier date.
                if (effDateTicks > 0)
                {
                    EffDate = new DateTime(effDateTicks);
                }
                // A 1 marker gives command 0.
                Command = (DocumentCommands)((reader.ReadByte() == 1) ? 0 : reader.ReadInt32());
            }
            catch (Exception _)
            {
                return false;
            }
            return true;
        }
    }
}
