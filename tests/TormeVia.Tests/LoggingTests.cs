/*
 * Checks that building orders writes to the day's connection log and that a failed send writes to
 * the dated error log, with an order built after the failure still logged.
 */
using System;
using System.IO;
using TormeVia.SDK;
using Xunit;

namespace TormeVia.Tests
{
    public class LoggingTests
    {
        private static string Read(string path)
        {
            // Both share flags let the file be read while the logger may still hold it open for
            // writing or deletion.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void MessagesGoToTheDayLog_ErrorsToTheErrorLog_AndBothKeepWorking()
        {
            string logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            string day = DateTime.Now.ToString("yyyyMMdd");
            // Fresh GUIDs in N format make the names unique, so entries left by earlier runs can't
            // satisfy the asserts.
            string firstId = Guid.NewGuid().ToString("N");
            string secondId = Guid.NewGuid().ToString("N");
            HL7PACS first = CreateRequestTests.Order();
            first.hoTenBenhNhan = "Lê Thị " + firstId;
            HL7PACS second = CreateRequestTests.Order();
            second.hoTenBenhNhan = "Phạm Văn " + secondId;

            SendSANCY.CreateRequest(first, null, OrderControl.NW);
            // A null client is expected to put "client is null" in the error log; the second order
            // shows the day log still works afterwards.
            SendSANCY.Send(null, "MSH|");
            SendSANCY.CreateRequest(second, null, OrderControl.NW);

            string log = Read(Path.Combine(logFolder, day, "Pacs Connection.txt"));
            Assert.Contains(firstId, log);
            Assert.Contains(secondId, log);
            Assert.Contains("client is null", Read(Path.Combine(logFolder, "LogError" + day + ".txt")));
        }
    }
}
