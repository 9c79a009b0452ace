/*
 * Checks the message round trip between two programs: one side serializes a DocumentDataForIpc and
 * writes it into a named shared block, and the other reads it back and deserializes it. The tests
 * pin down that commands arrive translated (SaveLink and Add as LinkNewFile, Delete as DeleteFile,
 * ChangeProgram with Soe EXIT as Exit, NewDocument as DocumentHover). They also check that
 * messages queue in the order sent, and that a write too large for the free space is refused
 * without disturbing earlier messages. WriteIpcBytes and ReadIpcBytes return 0 on success, and 1
 * when a write is refused or nothing is waiting.
 */
using System;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>
/// WelraBex writes DocumentDataForIpc messages into the shared block through CogIpcManager and
/// the document manager's listener reads them back and switches on the command.
/// </summary>
public class IpcCommandTests : IDisposable
{
    /// <summary>
    /// A fresh name for each test instance gives every test its own block.
    /// </summary>
    private readonly string _name = "ipc-test-" + Guid.NewGuid().ToString("N");

    // Off Windows the block is a file in the temp folder (CogIpcManager); the tests dispose both ends first.
    public void Dispose() => File.Delete(Path.Combine(Path.GetTempPath(), _name + ".ipc"));

    /// <summary>
    /// Both ends are opened before returning; the caller disposes them, and that must happen before
    /// Dispose deletes the backing file.
    /// </summary>
    private (CogIpcManager sender, CogIpcManager reader) OpenPair()
    {
        // Both programs open the same name with the same size, as their App classes do.
        var sender = new CogIpcManager(_name, 5000);
        var reader = new CogIpcManager(_name, 5000);
        sender.Open();
        reader.Open();
        return (sender, reader);
    }

    /// <summary>
    /// ReadIpcBytes returning 0 means one message was copied into _readBuffer, which FromByteArray
    /// then decodes.
    /// </summary>
    private static DocumentDataForIpc Read(CogIpcManager reader)
    {
        Assert.Equal(0, reader.ReadIpcBytes());
        var received = new DocumentDataForIpc();
        Assert.True(received.FromByteArray(reader._readBuffer));
        return received;
    }

    [Fact]
    public void PayStubSaveLinkArrivesAsLinkNewFileWithItsFields()
    {
        var (sender, reader) = OpenPair();
        // The using blocks dispose both ends before the class Dispose deletes the file.
        using (sender)
        using (reader)
        {
            // as PayStubExportViewModel sends it
            var sent = new DocumentDataForIpc
            {
                Command = DocumentCommands.SaveLink,
                LinkDescription = "E1001,C:\\Temp\\stub.pdf",
                Soe = "PR",
                RefType1 = 4,
                RefInt1 = 17,
                RefType2 = 9,
                RefInt2 = 230,
                CategoryId = 7,
                EffDate = new DateTime(2026, 3, 13),
                UserCanDelete = true
            };
            byte[] data = sent.ToByteArray();
            Assert.Equal(0, sender.WriteIpcBytes(data, data.Length));

            var received = Read(reader);
            Assert.Equal(DocumentCommands.LinkNewFile, received.Command);
            Assert.Equal("E1001,C:\\Temp\\stub.pdf", received.LinkDescription);
            Assert.Equal("PR", received.Soe);
            Assert.Equal((byte?)4, received.RefType1);
            Assert.Equal(17, received.RefInt1);
            Assert.Equal((byte?)9, received.RefType2);
            Assert.Equal(230, received.RefInt2);
            Assert.Equal(7, received.CategoryId);
            Assert.Equal(new DateTime(2026, 3, 13), received.EffDate);
            Assert.True(received.UserCanDelete);
            // UserCanEdit was never set, so it stays false after the trip.
            Assert.False(received.UserCanEdit);

            // nothing more waiting: the listener polls again later
            Assert.Equal(1, reader.ReadIpcBytes());
        }
    }

    [Fact]
    public void DeleteThenAddAreReadInTheOrderSent()
    {
        var (sender, reader) = OpenPair();
        using (sender)
        using (reader)
        {
            // Form1099ViewModel deletes the old form's file, then adds the new one.
            foreach (var message in new[]
                     {
                         new DocumentDataForIpc { Command = DocumentCommands.Delete, RefInt1 = 55 },
                         new DocumentDataForIpc { Command = DocumentCommands.Add, LinkDescription = "ACME,C:\\Temp\\1099.pdf", Soe = "AP" },
                         new DocumentDataForIpc { Command = DocumentCommands.ChangeProgram, Soe = "EXIT" }
                     })
            {
                byte[] data = message.ToByteArray();
                Assert.Equal(0, sender.WriteIpcBytes(data, data.Length));
            }

            var first = Read(reader);
            Assert.Equal(DocumentCommands.DeleteFile, first.Command);
            Assert.Equal(55, first.RefInt1);
            var second = Read(reader);
            Assert.Equal(DocumentCommands.LinkNewFile, second.Command);
            Assert.Equal("AP", second.Soe);
            Assert.Equal(DocumentCommands.Exit, Read(reader).Command);
            Assert.Equal(1, reader.ReadIpcBytes());
        }
    }

    [Fact]
    public void MessageLargerThanTheFreeSpaceIsRefusedAndLeavesTheQueueIntact()
    {
        var (sender, reader) = OpenPair();
        using (sender)
        using (reader)
        {
            byte[] small = new DocumentDataForIpc { Command = DocumentCommands.NewDocument, Soe = "AP", RefInt1 = 3 }.ToByteArray();
            Assert.Equal(0, sender.WriteIpcBytes(small, small.Length));

            // The block is 5000 bytes and already holds the small message, so a 5000-byte write
            // cannot fit and returns 1.
            byte[] big = new byte[5000];
            Assert.Equal(1, sender.WriteIpcBytes(big, big.Length));

            // The message queued before the refusal still reads back whole.
            var received = Read(reader);
            Assert.Equal(DocumentCommands.DocumentHover, received.Command);
            Assert.Equal(3, received.RefInt1);
            Assert.Equal(1, reader.ReadIpcBytes());
        }
    }
}
