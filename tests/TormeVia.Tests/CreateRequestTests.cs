/*
 * Builds ORM^O01 orders with SendSANCY.CreateRequest and CreateRequest2_3_1 from one sample
 * HL7PACS, then checks single fields of the resulting pipe-delimited text. Each test starts from a
 * fresh Order(), changes only what it tests, and reads values back through Field. Parallel runs
 * are turned off for the assembly, so no other test builds a message between the two calls whose
 * control IDs the V2.3.1 test compares.
 */
using System;
using System.Linq;
using TormeVia.Define;
using TormeVia.SDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TormeVia.Tests
{
    public class CreateRequestTests
    {
        internal static HL7PACS Order()
        {
            return new HL7PACS
            {
                tenPhanMemHIS = "HIS", tenCoSo = "BV Chợ Rẫy", tenPhanMemPACS = "SANCY", idChiDinh = 1234, idBenhNhan = "BN001",
                hoTenBenhNhan = "Nguyễn Văn An", gioiTinh = AdministrativeSex.M, ngaySinh = "1980", ngayVaoVien = "20240105",
                hoTenBacSiChiDinh = "Trần Thị Bình", maBacSiChiDinh = "BS01", maVienPhiChiDinh = "DV01", tenVienPhiChiDinh = "Siêu âm ổ bụng",
                soTheBHYT = "DN4790123456789", doUuTien = DoUuTien.S, loaiBenhNhan = LoaiBenhNhan.O
            };
        }

        /// <summary>Field n of the first segment with that name, counted as HL7 counts (MSH-1 is the field separator).</summary>
        internal static string Field(string message, string segment, int n)
        {
            string line = message.Split('\r', '\n').FirstOrDefault(s => s.StartsWith(segment + "|"));
            if (line == null)
                return null;
            string[] fields = line.Split('|');
            // MSH-1 is the separator itself, so after splitting, fields[1] is MSH-2 and MSH-9 is
            // fields[8]; for any other segment, fields[0] is the name, so PID-3 is fields[3].
            int i = segment == "MSH" ? n - 1 : n;
            // A field past the end of the segment gives "", while a missing segment gives null,
            // which lets a test tell an empty field from an absent segment.
            return i < fields.Length ? fields[i] : "";
        }

        [Fact]
        public void CreateRequest_BuildsV24Order()
        {
            // With no version argument the message comes out as HL7 2.4, as the MSH-12 check
            // shows.
            string message = SendSANCY.CreateRequest(Order(), null, OrderControl.NW);

            Assert.Equal("ORM^O01", Field(message, "MSH", 9));
            Assert.Equal("2.4", Field(message, "MSH", 12));
            Assert.Equal("BN001", Field(message, "PID", 3));
            // In 2.4 the name is split at the first space into family name and given names; the
            // 2.3.1 test expects the whole name unsplit in PID-5.
            Assert.Equal("Nguyễn^Văn An", Field(message, "PID", 5));
            // A birth date given only as a year, "1980", is expected to become 1 January of that
            // year.
            Assert.Equal("19800101", Field(message, "PID", 7));
            Assert.Equal("M", Field(message, "PID", 8));
            // NTE-3 carries the age, taken from the admission year: 2024 - 1980 = 44.
            Assert.Equal("44", Field(message, "NTE", 3));
            Assert.Equal("DN4790123456789", Field(message, "IN1", 2));
            Assert.Equal("NW", Field(message, "ORC", 1));
            Assert.Equal("SC", Field(message, "ORC", 5));
            Assert.Equal("DV01^Siêu âm ổ bụng", Field(message, "OBR", 4));
            // In 2.4 only family and given names appear, at components 2 and 3, leaving component
            // 1 empty; 2.3.1 also puts the doctor code first and "BS" at component 7.
            Assert.Equal("^Trần^Thị Bình", Field(message, "OBR", 16));
            Assert.Equal("US", Field(message, "OBR", 24));
        }

        [Fact]
        public void CreateRequest_BuildsV231Order()
        {
            HL7PACS order = Order();
            order.CccdNumber = "079080000001";
            order.PhoneNumber = "0909000111";
            order.maChanDoan = "K35";
            order.chanDoan = "Viêm ruột thừa";

            string message = SendSANCY.CreateRequest(order, null, OrderControl.NW, SendSANCY.VersionV2.V231);
            string next = SendSANCY.CreateRequest2_3_1(order, null, OrderControl.NW);

            Assert.Equal("2.3.1", Field(message, "MSH", 12));
            string controlId = Field(message, "MSH", 10);
            // The control ID is today's yyMMdd followed by four digits.
            Assert.Matches("^" + DateTime.Now.ToString("yyMMdd") + "[0-9]{4}$", controlId);
            // The next ID's counter is this one's modulo 9999 plus 1: for example, 0042 gives
            // 0043, and 9999 wraps to 1.
            Assert.Equal(int.Parse(controlId.Substring(6)) % 9999 + 1, int.Parse(Field(next, "MSH", 10).Substring(6)));
            Assert.Equal("VNM", Field(message, "MSH", 17));
            Assert.Equal("UNICODE", Field(message, "MSH", 18));
            // In 2.3.1 the insurance card number moves to PID-2, the patient ID stays in PID-3 and
            // the citizen ID number goes to PID-4.
            Assert.Equal("DN4790123456789", Field(message, "PID", 2));
            Assert.Equal("BN001", Field(message, "PID", 3));
            Assert.Equal("079080000001", Field(message, "PID", 4));
            Assert.Equal("Nguyễn Văn An", Field(message, "PID", 5));
            // PID-10 holds "Kinh" even though the sample order never sets it.
            Assert.Equal("Kinh", Field(message, "PID", 10));
            Assert.Equal("0909000111", Field(message, "PID", 13));
            Assert.Equal("BS01^^Trần Thị Bình", Field(message, "ORC", 12));
            // Priority S is expected to become "Y" in OBR-5.
            Assert.Equal("Y", Field(message, "OBR", 5));
            Assert.Equal("BS01^^Trần Thị Bình^^^^BS", Field(message, "OBR", 16));
            Assert.Equal("US", Field(message, "OBR", 24));
            // The diagnosis code and text are joined with a hyphen into component 2, with
            // component 1 left empty.
            Assert.Equal("^K35-Viêm ruột thừa", Field(message, "OBR", 31));
        }

        [Fact]
        public void CreateRequest_AgeFromThisYearWithoutAdmission_AndNoInsuranceWithoutCard()
        {
            HL7PACS order = Order();
            order.ngayVaoVien = null;
            order.soTheBHYT = null;
            string message = SendSANCY.CreateRequest(order, null, OrderControl.NW);
            // Without an admission date, the age is counted from the current year.
            Assert.Equal((DateTime.Now.Year - 1980).ToString(), Field(message, "NTE", 3));
            // With no card number, the IN1 segment is left out entirely (null, not "").
            Assert.Null(Field(message, "IN1", 2));

            order.ngaySinh = DateTime.Now.ToString("yyyyMMdd");
            // A birth in the current year is expected to give age 1, not 0.
            Assert.Equal("1", Field(SendSANCY.CreateRequest(order, null, OrderControl.NW), "NTE", 3));
        }

        /// <summary>
        /// OBR-24 is guessed from words in the service name (MRI or cộng hưởng từ give MR, X quang
        /// gives DX, CT or CLVT give CT), but a modality set on the order takes precedence over the
        /// guess.
        /// </summary>
        [Theory]
        [InlineData("Chụp MRI sọ não", null, SendSANCY.VersionV2.V24, "MR")]
        [InlineData("X quang ngực thẳng", null, SendSANCY.VersionV2.V24, "DX")]
        [InlineData("CT scan bụng", null, SendSANCY.VersionV2.V24, "CT")]
        [InlineData("Chụp cộng hưởng từ sọ não", null, SendSANCY.VersionV2.V231, "MR")]
        [InlineData("CLVT sọ não", null, SendSANCY.VersionV2.V231, "CT")]
        [InlineData("Siêu âm ổ bụng", "CR", SendSANCY.VersionV2.V231, "CR")]
        public void CreateRequest_ModalityGivenOrGuessedFromService(string service, string modality, SendSANCY.VersionV2 version, string expected)
        {
            HL7PACS order = Order();
            order.tenVienPhiChiDinh = service;
            order.modality = modality;
            Assert.Equal(expected, Field(SendSANCY.CreateRequest(order, null, OrderControl.NW, version), "OBR", 24));
        }

        [Theory]
        [InlineData(SendSANCY.VersionV2.V24)]
        [InlineData(SendSANCY.VersionV2.V231)]
        public void CreateRequest_EmptyPatientIdGivesEmptyMessage(SendSANCY.VersionV2 version)
        {
            HL7PACS order = Order();
            // A patient ID of only whitespace yields an empty string rather than a message, in
            // both versions.
            order.idBenhNhan = " ";
            Assert.Equal("", SendSANCY.CreateRequest(order, null, OrderControl.NW, version));
        }
    }
}
