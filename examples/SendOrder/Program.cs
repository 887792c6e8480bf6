/*
 * Builds one fixed sample order, sends it with SendSANCY.SendOrderToSancy to the host and port
 * given on the command line, then prints the result and the message sent; the exit code carries
 * the outcome.
 */
using System;
using TormeVia.Define;
using TormeVia.SDK;

namespace SendOrder
{
    /// <summary>
    /// Sends one imaging order to a PACS: SendOrder.exe HOST PORT [V24|V231], HOST an IP address.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: SendOrder.exe HOST PORT [V24|V231]");
                // Exit code 2 means wrong usage, 1 a failed send and 0 success.
                return 2;
            }
            // Enum.Parse throws unless the third argument matches a VersionV2 name; without that
            // argument V24 is used.
            var version = args.Length > 2 ? (SendSANCY.VersionV2)Enum.Parse(typeof(SendSANCY.VersionV2), args[2]) : SendSANCY.VersionV2.V24;
            var order = new HL7PACS()
            {
                tenPhanMemHIS = "HIS",
                tenCoSo = "Bệnh viện Đa khoa",
                tenPhanMemPACS = "SANCY",
                idChiDinh = 1001,
                idBenhNhan = "BN0001",
                hoTenBenhNhan = "Nguyễn Văn An",
                gioiTinh = AdministrativeSex.M,
                ngaySinh = "1980",
                diaChiBenhNhan = "12 Lê Lợi, Quận 1, TP.HCM",
                loaiBenhNhan = LoaiBenhNhan.O,
                maBacSiChiDinh = "BS01",
                hoTenBacSiChiDinh = "Trần Thị Bình",
                maVienPhiChiDinh = "DV01",
                tenVienPhiChiDinh = "Siêu âm ổ bụng",
                thoiGianChiDinh = DateTime.Now
            };

            Output output = new SendSANCY().SendOrderToSancy(order, args[0], int.Parse(args[1]), version);
            Console.WriteLine("Success: " + output.Success);
            Console.WriteLine("Error: " + (output.Error == null ? "" : output.Error.Message));
            Console.WriteLine("Message sent:");
            // Trim removes the MLLP start and end blocks and carriage returns at both ends, then
            // each inner \r segment separator becomes a line break; a null message prints as
            // empty.
            Console.WriteLine((output.Message ?? "").Trim(MLLPHelper.StartBlock, MLLPHelper.EndBlock, '\r').Replace("\r", Environment.NewLine));
            return output.Success ? 0 : 1;
        }
    }
}
