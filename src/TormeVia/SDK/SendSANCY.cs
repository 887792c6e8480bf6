/*
 * Builds HL7 ORM^O01 order messages from an HL7PACS record with NHapi, in version 2.4 or 2.3.1,
 * and sends them to a PACS server. The instance path wraps the text with MLLPHelper and hands it
 * to a MyClient. The client's connect and receive callbacks report through the fields _isSending
 * and isConfirm, which are polled for up to 30 seconds. The static SendOrderToSancy calls the
 * blocking Send of an HL7Client, chaining a new order (control NW) with a status message carrying
 * CM. Cancel (CA) and discontinue (status DC) messages reuse the same builders, and every send
 * reports through an Output.
 */
using NHapi.Base.Model;
using NHapi.Base.Parser;
using NHapi.Model.V24.Datatype;
using NHapi.Model.V24.Group;
using NHapi.Model.V24.Message;
using NHapi.Model.V24.Segment;
using System;
using System.Diagnostics;
using System.Threading;

namespace TormeVia.SDK
{
    /// <summary>
    /// Instance state lives only in client, _isSending, _sendCount and isConfirm, which the
    /// instance SendOrderToSancy and SendHl7Message share. The static members touch none of these;
    /// they share only the static _messageControlNumber.
    /// </summary>
    public class SendSANCY
    {
        /// <summary>
        /// Connection reused across SendHl7Message calls to the same IP address and port, and
        /// replaced when the endpoint changes. It is disconnected at the end of each instance
        /// SendOrderToSancy, but the object stays for the next call's endpoint comparison.
        /// </summary>
        private MyClient client;

        /// <summary>
        /// Fills a 2.4 ORM^O01 segment by segment (MSH, PID, PV1, PV2, NTE, IN1, PD1, ORC, OBR) and
        /// returns its pipe-encoded text. It returns an empty string when _hl7PACS is null, when
        /// idBenhNhan is blank, or when an exception reaches the outer catch, so callers test the
        /// result with IsNullOrWhiteSpace. Three-argument calls in this class bind here rather than
        /// to the overload with a VersionV2 parameter, because C# prefers the candidate that needs
        /// no default arguments.
        /// </summary>
        public static string CreateRequest(HL7PACS _hl7PACS, OrderStatus? orderStatus, OrderControl orderControl = OrderControl.NW)
        {
            try
            {
                if (_hl7PACS != null)
                {
                    var parser = new PipeParser();
                    // The cast holds because the structure name and version are fixed here; the
                    // result starts as an empty message that the lines below fill.
                    ORM_O01 messageV24 = (ORM_O01)parser.InstantiateMessage("ORM_O01", "2.4", false);
                    // The same object seen through IMessage; every composite built below (XPN, CX,
                    // XAD, FT, XON) is created with it as its owning message.
                    IMessage messageV2 = messageV24;

                    //=========================> MSH -MESSAGE HEADER SEGMENT <========================= //
                    messageV24.MSH.DateTimeOfMessage.Time.SetLongDate(DateTime.Now);
                    // MSH-1 and MSH-2 are set explicitly so the encoded text carries the standard
                    // field separator and the component, repetition, escape and subcomponent
                    // characters.
                    messageV24.MSH.FieldSeparator.Value = "|";
                    messageV24.MSH.EncodingCharacters.Value = "^~\\&";

                    // MSH-9 is replaced with a fresh MSG before its code and trigger are set,
                    // giving ORM^O01 in the header.
                    messageV24.MSH.MessageType = new NHapi.Model.V24.Datatype.MSG(messageV2);
                    messageV24.MSH.MessageType.MessageCode.Value = "ORM";
                    messageV24.MSH.MessageType.TriggerEvent.Value = "O01";
                    messageV24.MSH.SendingApplication.NamespaceID.Value = _hl7PACS.tenPhanMemHIS;
                    messageV24.MSH.SendingFacility.NamespaceID.Value = _hl7PACS.tenCoSo;
                    messageV24.MSH.ReceivingApplication.NamespaceID.Value = _hl7PACS.tenPhanMemPACS;
                    messageV24.MSH.VersionID.VersionID.Value = "2.4";
                    // The sequence number carries idChiDinh, the same value written to the ORC
                    // placer and filler numbers and several OBR fields, so all of them point at
                    // one order.
                    messageV24.MSH.SequenceNumber.Value = _hl7PACS.idChiDinh.ToString();
                    //=========================> PATIENT- COMMON ORDER SEGMENT <========================= //
                    //PID
                    XPN patientName = new XPN(messageV2);
                    string ho = "";
                    string chuLot = "";
                    string ten = "";
                    // SplitHoTen clears ho, chuLot and ten before filling them, so reusing these
                    // locals for the doctor below cannot carry over the patient's parts. For "A B
                    // C D" the surname becomes "A" and the given name "B C D". A one-word name
                    // leaves the surname empty.
                    SplitHoTen(_hl7PACS.hoTenBenhNhan, ref ho, ref chuLot, ref ten);
                    patientName.FamilyName.Surname.Value = ho;
                    patientName.GivenName.Value = (chuLot.Trim() + " " + ten.Trim()).Trim();
                    //Lastname GivenName
                    messageV24.PATIENT.PID.PatientName = new XPN[] { patientName };
                    messageV24.PATIENT.PID.AdministrativeSex.Value = _hl7PACS.gioiTinh.ToString();

                    CX patientIdentifierList = new CX(messageV2);
                    // The patient identifier is the one field that stops the build. A blank
                    // idBenhNhan is logged, and the message, header already filled, is dropped by
                    // returning an empty string.
                    if (string.IsNullOrWhiteSpace(_hl7PACS.idBenhNhan))
                    {
                        Logging.Log(_hl7PACS, "_hl7PACS.idBenhNhan is null");
                        return "";
                    }
                    patientIdentifierList.IDNumber.Value = _hl7PACS.idBenhNhan.ToString();
                    messageV24.PATIENT.PID.PatientIdentifierList = new CX[] { patientIdentifierList };
                    // The address repetition is added only for a non-blank value, trimmed of
                    // surrounding spaces.
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.diaChiBenhNhan))
                    {
                        var patientaddress = new XAD(messageV2);
                        patientaddress.StreetAddress.StreetOrMailingAddress.Value = _hl7PACS.diaChiBenhNhan.Trim();
                        messageV24.PATIENT.PID.PatientAddress = new XAD[] { patientaddress };
                    }
                    string ngaySinh = _hl7PACS.ngaySinh;
                    // A birth value of exactly four characters is taken as a bare year and widened
                    // to the first of January, so YYYY becomes YYYY0101. Any other length is
                    // passed through as given.
                    if (ngaySinh.Length == 4)
                    {
                        ngaySinh = ngaySinh.PadLeft(4, '0');
                        ngaySinh = ngaySinh.Substring(0, 4) + "0101";
                    }
                    messageV24.PATIENT.PID.DateTimeOfBirth.Time.Value = ngaySinh;

                    messageV24.PATIENT.PID.SSNNumberPatient.Value = _hl7PACS.SmartCardNumber;

                    //PV1
                    messageV24.PATIENT.PATIENT_VISIT.PV1.PatientClass.Value = _hl7PACS.loaiBenhNhan.ToString();
                    messageV24.PATIENT.PATIENT_VISIT.PV1.AssignedPatientLocation.PointOfCare.Value = _hl7PACS.tenKhoaPhong;
                    messageV24.PATIENT.PATIENT_VISIT.PV1.AssignedPatientLocation.Bed.Value = _hl7PACS.giuong;
                    messageV24.PATIENT.PATIENT_VISIT.PV1.AssignedPatientLocation.Room.Value = _hl7PACS.phong;
                    // The same locals now hold the parts of hoTenBacSiChiDinh and keep them to the
                    // end of the method. The OBR ordering provider further down reads them again,
                    // so this call must stay before that block.
                    SplitHoTen(_hl7PACS.hoTenBacSiChiDinh, ref ho, ref chuLot, ref ten);
                    messageV24.PATIENT.PATIENT_VISIT.PV1.GetReferringDoctor(0).FamilyName.Surname.Value = ho;
                    messageV24.PATIENT.PATIENT_VISIT.PV1.GetReferringDoctor(0).GivenName.Value = (chuLot.Trim() + " " + ten.Trim()).Trim();

                    messageV24.PATIENT.PATIENT_VISIT.PV1.VisitNumber.IDNumber.Value = _hl7PACS.soVaoVien_STTKham;
                    messageV24.PATIENT.PATIENT_VISIT.PV1.PatientType.Value = _hl7PACS.doiTuongBenhNhan;
                    // AdmitDateTime is written only when ngayVaoVien is present; the same value
                    // decides which year the age note below is counted against.
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.ngayVaoVien))
                    {
                        messageV24.PATIENT.PATIENT_VISIT.PV1.AdmitDateTime.Time.Value = _hl7PACS.ngayVaoVien;
                    }

                    // PV2
                    messageV24.PATIENT.PATIENT_VISIT.PV2.AdmitReason.Identifier.Value = (_hl7PACS.maChanDoan + ":" + _hl7PACS.chanDoan).Trim(':');

                    //NTE
                    if (!string.IsNullOrWhiteSpace(ngaySinh) && ngaySinh.Length >= 4)
                    {
                        // The age note is best effort. Any exception here is swallowed and the NTE
                        // comment is left out, while the rest of the order is still returned.
                        try
                        {
                            string ageInYear = "";
                            // The first four characters of ngaySinh are read as the birth year
                            // through ToInt32, which gives 0 for blank text and Int32.MinValue for
                            // text it cannot convert.
                            var namSinh = ToInt32(ngaySinh.Substring(0, 4));
                            // Age is counted in whole calendar years against the admission year
                            // when ngayVaoVien has at least four characters. Birth year 1990 and
                            // admission year 2020 give 30, and month and day are ignored.
                            if (!string.IsNullOrWhiteSpace(_hl7PACS.ngayVaoVien) && _hl7PACS.ngayVaoVien.Length >= 4)
                            {
                                var namvv = ToInt32(_hl7PACS.ngayVaoVien.Substring(0, 4));
                                var ageInYear_int = namvv - namSinh;
                                // A same-year result of 0 is raised to 1, so a newborn is reported
                                // as one year old. Other values, negative ones included, are
                                // written as computed.
                                if (ageInYear_int == 0)
                                {
                                    ageInYear_int = 1;
                                }
                                ageInYear = ageInYear_int.ToString();
                            }
                            else
                            {
                                // Without an admission year the current year from the local clock
                                // is used, with the same rule that turns 0 into 1.
                                var ageInYear_int = DateTime.Now.Year - namSinh;
                                if (ageInYear_int == 0)
                                {
                                    ageInYear_int = 1;
                                }
                                ageInYear = ageInYear_int.ToString();
                            }

                            FT coment = new FT(messageV2);
                            coment.Value = ageInYear;
                            // The computed age text becomes the only comment of the patient
                            // group's NTE segment.
                            messageV24.PATIENT.GetNTE().Comment = new FT[] { coment };
                        }
                        catch
                        {

                        }
                    }

                    //IN1
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.soTheBHYT))
                    {
                        // IN1 is written only when soTheBHYT is present, and each optional field
                        // is then added on its own. GetINSURANCE(0) addresses the same first
                        // insurance group every time.
                        messageV24.PATIENT.GetINSURANCE(0).IN1.InsurancePlanID.Identifier.Value = _hl7PACS.soTheBHYT;
                        if (!string.IsNullOrWhiteSpace(_hl7PACS.ngayBatDauCoGiaTriCuaThe))
                        {
                            messageV24.PATIENT.GetINSURANCE(0).IN1.PlanEffectiveDate.Value = _hl7PACS.ngayBatDauCoGiaTriCuaThe;
                        }
                        if (!string.IsNullOrWhiteSpace(_hl7PACS.ngayHetHanCuaThe))
                        {
                            messageV24.PATIENT.GetINSURANCE(0).IN1.PlanExpirationDate.Value = _hl7PACS.ngayHetHanCuaThe;
                        }
                        if (!string.IsNullOrWhiteSpace(_hl7PACS.maNoiDKKCBBHYT))
                        {
                            var insuranceCompanyID = new CX(messageV2);
                            insuranceCompanyID.IDNumber.Value = _hl7PACS.maNoiDKKCBBHYT;
                            messageV24.PATIENT.GetINSURANCE(0).IN1.InsuranceCompanyID = new CX[] { insuranceCompanyID };
                        }
                        if (!string.IsNullOrWhiteSpace(_hl7PACS.tenNoiDKKCBBHYT))
                        {
                            XON xon = new XON(messageV2);
                            xon.OrganizationName.Value = _hl7PACS.tenNoiDKKCBBHYT;
                            messageV24.PATIENT.GetINSURANCE(0).IN1.InsuranceCompanyName = new XON[] { xon };
                        }
                        if (!string.IsNullOrWhiteSpace(_hl7PACS.noiLamViec))
                        {
                            var xad = new XAD(messageV2);
                            xad.StreetAddress.StreetOrMailingAddress.Value = _hl7PACS.noiLamViec;
                            messageV24.PATIENT.GetINSURANCE(0).IN1.InsuredSAddress = new XAD[] { xad };
                        }
                    }
                    //PD1
                    messageV24.PATIENT.PD1.PublicityCode.Identifier.Value = $"{_hl7PACS.idDotVaoVien:000000000000}";

                    //=========================> COMMON ORDER SEGMENT <========================= // 

                    //ORC
                    messageV24.GetORDER().ORC.OrderControl.Value = orderControl.ToString();
                    // The ORC transaction time is thoiGianChiDinh when set and otherwise the build
                    // time. A null orderStatus becomes "SC", so a new order (NW) goes out with
                    // status SC, while the confirm built by SendOrderToSancy carries CM.
                    messageV24.GetORDER().ORC.PlacerOrderNumber.EntityIdentifier.Value = _hl7PACS.idChiDinh.ToString();
                    messageV24.GetORDER().ORC.GetQuantityTiming(0).StartDateTime.Time.SetLongDateWithSecond(DateTime.Now);
                    if (_hl7PACS.thoiGianChiDinh != null)
                    {
                        messageV24.GetORDER().ORC.DateTimeOfTransaction.Time.SetLongDateWithSecond(_hl7PACS.thoiGianChiDinh.Value);
                    }
                    else
                    {
                        messageV24.GetORDER().ORC.DateTimeOfTransaction.Time.SetLongDateWithSecond(DateTime.Now);
                    }
                    messageV24.GetORDER().ORC.OrderStatus.Value = orderStatus == null ? OrderStatus.SC.ToString() : orderStatus.ToString();
                    messageV24.GetORDER().ORC.FillerOrderNumber.EntityIdentifier.Value = _hl7PACS.idChiDinh.ToString();
                    // The performing location is written when either its code or its name is
                    // present, so one of the two parts may be blank.
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.maPhongThucHien) || !string.IsNullOrWhiteSpace(_hl7PACS.tenPhongThucHien))
                    {
                        messageV24.GetORDER().ORC.EntererSLocation.PointOfCare.Value = _hl7PACS.maPhongThucHien;
                        messageV24.GetORDER().ORC.EntererSLocation.Room.Value = _hl7PACS.tenPhongThucHien;
                    }
                    //+ Trường EnteringDevice: ID máy ghi nhận chỉ định dịch vụ (ID thiết bị hoặc phòng máy ghi nhận chỉ định HIS tạo ra)
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.EnteringDevice))
                    {
                        messageV24.GetORDER().ORC.EnteringDevice.Identifier.Value = _hl7PACS.EnteringDevice;
                    }
                    //end

                    //OBR
                    messageV24.GetORDER().ORDER_DETAIL.OBR.PlacerOrderNumber.EntityIdentifier.Value = _hl7PACS.idChiDinh.ToString();
                    messageV24.GetORDER().ORDER_DETAIL.OBR.UniversalServiceIdentifier.Identifier.Value = _hl7PACS.maVienPhiChiDinh;
                    messageV24.GetORDER().ORDER_DETAIL.OBR.UniversalServiceIdentifier.Text.Value = _hl7PACS.tenVienPhiChiDinh;
                    // The code and text are joined by a colon, with stray colons trimmed. Code
                    // "A01" with text "x" gives "A01:x", code alone gives "A01", and both blank
                    // give an empty field. The PV2 admit reason above uses the same rule.
                    messageV24.GetORDER().ORDER_DETAIL.OBR.RelevantClinicalInformation.Value = (_hl7PACS.maChanDoan + ":" + _hl7PACS.chanDoan).Trim(':');
                    // Reads the doctor's parts left in ho, chuLot and ten by the second SplitHoTen
                    // call. The OBR ordering provider is therefore the same person as the PV1
                    // referring doctor.
                    messageV24.GetORDER().ORDER_DETAIL.OBR.GetOrderingProvider(0).FamilyName.Surname.Value = ho;
                    messageV24.GetORDER().ORDER_DETAIL.OBR.GetOrderingProvider(0).GivenName.Value = (chuLot.Trim() + " " + ten.Trim()).Trim();
                    messageV24.GetORDER().ORDER_DETAIL.OBR.PlacerField1.Value = _hl7PACS.idChiDinh.ToString();
                    messageV24.GetORDER().ORDER_DETAIL.OBR.PlacerField2.Value = _hl7PACS.maVienPhiChiDinh;
                    // An explicit modality is kept as given; only a blank one is inferred from
                    // tenVienPhiChiDinh.
                    string modality = _hl7PACS.modality;

                    //+ Trường DiagnosticServSectID: định danh loại thiết bị/ giao thức thực hiện dịch vụ (NM/CT/MR/US… hoặc mapping Service ID tuỳ đặc thù quy trình của bệnh viện)
                    if (string.IsNullOrWhiteSpace(modality))
                    {
                        // The keyword tests run in order and the first match decides: "siêu âm"
                        // gives US, "MRI" in any letter case gives MR, then "x quang" gives DX and
                        // "ct scan" gives CT. With no match the blank modality is written
                        // unchanged to DiagnosticServSectID and FillerField2.
                        if (_hl7PACS.tenVienPhiChiDinh.ToLower().Contains("siêu âm"))
                        {
                            modality = "US";
                        }
                        else
                        if (_hl7PACS.tenVienPhiChiDinh.ToUpper().Contains("MRI"))
                        {
                            modality = "MR";
                        }
                        else
                        if (_hl7PACS.tenVienPhiChiDinh.ToLower().Contains("x quang"))
                        {
                            modality = "DX";
                        }
                        else
                        if (_hl7PACS.tenVienPhiChiDinh.ToLower().Contains("ct scan"))
                        {
                            modality = "CT";
                        }
                    }

                    //end
                    messageV24.GetORDER().ORDER_DETAIL.OBR.DiagnosticServSectID.Value = modality;
                    messageV24.GetORDER().ORDER_DETAIL.OBR.FillerField1.Value = _hl7PACS.idChiDinh.ToString();
                    messageV24.GetORDER().ORDER_DETAIL.OBR.FillerField2.Value = modality;
                    messageV24.GetORDER().ORDER_DETAIL.OBR.GetQuantityTiming(0).StartDateTime.Time.SetLongDateWithSecond(DateTime.Now);
                    //OBR.27.5 Độ ưu tiên của chỉ định: values in ("S","R","A","T"): Nếu OBR.27.5 = "S" thì đây là chỉ định được yêu cầu trước O(Y), nếu OBR.27.5 != "S" thì sẽ giải quyết chỉ định được yêu cầu trước A(X)
                    messageV24.GetORDER().ORDER_DETAIL.OBR.GetQuantityTiming(0).Priority.Value = _hl7PACS.doUuTien.ToString();
                    //OBR.34 phương thức di chuyển của bệnh nhân(values in (“A”, “C”, “P”, “W”, “H”, ”S”)).Nếu ở giá trị C: Bệnh nhân đi bộ, S: Bệnh nhân thường /nằm, P: Bệnh nhân nằm, H: Bệnh nhân bao vây/ cô lập/bệnh nhân sốc, W: Bệnh nhân ngồi trên xe lăn,A: Phương tiện không đặc thù. Trường hợp gửi giá trị không nằm trong H7 table 0124, hệ thống sẽ bỏ giá trị tham số, không làm ảnh hưởng đến giá trị của trường khác. Trường thông tin tham khảo: WR_PATIENTTYPE.XTYPE
                    messageV24.GetORDER().ORDER_DETAIL.OBR.TransportationMode.Value = _hl7PACS.phuongThucDiChuyen.ToString();
                    // The encoded text may separate segments with CRLF or LF, and both are folded
                    // to a lone CR, the HL7 segment terminator. The order matters: replacing LF
                    // first would turn each CRLF into two CRs.
                    String message = messageV24.ToString().Replace("\r\n", "\r");//ORM_O01
                    message = message.Replace("\n", "\r");
                    try
                    {
                        // A logging failure is swallowed so it cannot discard a message that is
                        // already built.
                        Logging.Log(_hl7PACS, message);
                    }
                    catch { }
                    return message;

                }
                else
                {
                    // A null record is logged here and falls through to the empty-string return at
                    // the end.
                    Exception ex = new Exception("HL7PACS is null");
                    Logging.LogError(ex);
                }

            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
            return "";
        }

        /// <summary>
        /// Starts one asynchronous send and returns at once; the outcome arrives later through the
        /// two callbacks, which record it for SendOrderToSancy to poll. hl7MessageOrder is sent
        /// when the connection succeeds. hl7MessageConfirm is sent only after an accepted ACK, and
        /// messageid only labels log lines.
        /// </summary>
        public void SendHl7Message(string hl7MessageOrder, string pacsIpAddress, int pacsPort, string hl7MessageConfirm, string messageid)
        {
            try
            {
                //step 1: Connect to PACS
                if (client == null)
                {
                    client = new MyClient(pacsIpAddress, pacsPort);
                }
                else
                {
                    // A client is reused only for an identical IP address and port; otherwise the
                    // old one is disconnected before it is replaced.
                    if (client.IpAddress != pacsIpAddress || client.Port != pacsPort)
                    {
                        client.Disconnect();
                        client = new MyClient(pacsIpAddress, pacsPort);
                    }
                }
                // Runs from just before StartConnect until a reply arrives and feeds only the
                // timing log line.
                var timer = new Stopwatch();
                // Both handlers are assigned again on every call, so they capture this call's
                // messages, timer and messageid.
                client.ConnectStatus = (success) =>
                {
                    // A failed connect clears _isSending, which ends the wait loop in
                    // SendOrderToSancy early with isConfirm still false, so the send is reported
                    // as failed.
                    if (!success)
                    {
                        Logging.Debug(string.Format("---------------- Could not connect to PACS Server: '{0}:{1}'", pacsIpAddress, pacsPort));
                        Logging.Debug("Reconnect !!!");
                        _isSending = false;
                        return;
                    }

                    Logging.Debug(string.Format("---- Connected success => Send Data'{0}:{1}'", pacsIpAddress, pacsPort));
                    // The order is sent only after the connection is reported as successful.
                    client.SendData(hl7MessageOrder);

                    Logging.Trace(string.Format("Send HL7 Message:\r\n{0}", hl7MessageOrder));
                };
                client.OnInCommingData = (data) =>
                {
                    try
                    {
                        Logging.Trace(string.Format("Message from PACS with messageID:'{0}: {1}'", messageid, data));
                        // HL7Client.IsRefused decides acceptance, but a reply settles the send
                        // only when its text contains "ACK" in any letter case. Other replies
                        // leave _isSending set, so the wait loop keeps polling until it times out.
                        bool accepted = !HL7Client.IsRefused(data);
                        if (!string.IsNullOrWhiteSpace(data)
                                            && data.ToUpper().Contains("ACK"))
                        {
                            // The confirm goes out only for an accepted ACK and only when a
                            // confirm message was built. _isSending is cleared after that send, so
                            // the waiting caller resumes only once the confirm has been handed to
                            // the client.
                            if (accepted && !string.IsNullOrWhiteSpace(hl7MessageConfirm))
                            {
                                client.SendData(hl7MessageConfirm);
                                Logging.Trace(string.Format("Send Confirm HL7 Message:\r\n{0}", hl7MessageConfirm));
                            }
                            isConfirm = accepted;
                            _isSending = false;

                        }
                        timer.Stop();
                    }
                    catch (Exception ex)
                    {
                        Logging.Error(ex, "Error while send Data: Detail \r\n");
                    }
                    finally
                    {
                        // The connection is closed here only after an accepted ACK; any other
                        // reply leaves it open. _sendCount grows on every incoming reply, not once
                        // per completed order.
                        if (isConfirm)
                        {
                            client.Disconnect();
                        }
                        _sendCount++;
                        Logging.Trace(string.Format("Send {0} success -- Time to send current message: {1}", _sendCount, timer.Elapsed.ToString(@"m\:ss\.fff")));
                        Logging.Debug("======================================================== CLose Connection to PACS success ========================================================\r\n");
                    }
                };
                // The flags are set before StartConnect so a callback that fires quickly cannot
                // have its result overwritten. isConfirm starts false, so only an accepted ACK can
                // make this send succeed.
                _isSending = true;
                isConfirm = false;
                timer.Start();
                client.StartConnect();
            }
            catch (Exception ex)
            {
                Logging.Error(ex, "Error while send HL7 Message: Details:\r\n");
            }
        }

        /// <summary>
        /// True while a send is in flight. SendHl7Message sets it, either callback clears it, and
        /// SendOrderToSancy polls it.
        /// </summary>
        private bool _isSending = false;
        /// <summary>
        /// Counts incoming replies; used only in log text.
        /// </summary>
        private int _sendCount = 0;
        /// <summary>
        /// Outcome of the latest send: true only after an ACK that HL7Client.IsRefused did not
        /// refuse.
        /// </summary>
        private bool isConfirm = false;

        /// <summary>
        /// Convenience overload for version 2.4 with the confirm message enabled.
        /// </summary>
        public Output SendOrderToSancy(HL7PACS hl7PACS, string host, int port)
        {
            return SendOrderToSancy(hl7PACS, host, port, VersionV2.V24, true);
        }
        /// <summary>
        /// Only V231 selects the 2.3.1 builder; every other value, V24 included, produces a 2.4
        /// message.
        /// </summary>
        public enum VersionV2
        {
            V21, V22, V23, V231, V24, V25, V251, V26, V27, V271, V28, V281, V282
        }

        /// <summary>
        /// Blocking send through the instance MyClient. It checks host, port and record in that
        /// order, and the first failed check decides the error. It then builds the NW order and,
        /// when sendConfirm is set, the CM/SC confirm, each wrapped by MLLPHelper, and waits on
        /// SendHl7Message's callbacks. Success ends true only when the PACS returned an accepted
        /// ACK within about 30 seconds.
        /// </summary>
        public Output SendOrderToSancy(HL7PACS hl7PACS, string host, int port, VersionV2 version = VersionV2.V24, bool sendConfirm = true)
        {
            Output output = new Output() { Success = true };
            if (string.IsNullOrWhiteSpace(host))
            {
                output.Success = false;
                output.Error = new Exception("host is null");
                Logging.Error("host is null");
                return output;
            }
            else if (port == 0)
            {
                output.Success = false;
                output.Error = new Exception("port=0");
                Logging.Error("port=0");
                return output;
            }
            else if (hl7PACS == null)
            {
                output.Success = false;
                output.Error = new Exception("hl7PACS is null");
                Logging.Error("hl7PACS is null");
                return output;
            }
            else
            {
                string message = CreateRequest(hl7PACS, null, OrderControl.NW, version);
                message = MLLPHelper.CreateMLLPMessage(message);
                string mllpconfirm = "";
                if (sendConfirm)
                {
                    // The confirm is built from the same record with status CM and control SC, so
                    // it refers to the same idChiDinh as the order.
                    string confirm = CreateRequest(hl7PACS, OrderStatus.CM, OrderControl.SC, version);
                    mllpconfirm = MLLPHelper.CreateMLLPMessage(confirm);
                }
                if (!string.IsNullOrWhiteSpace(message))
                {
                    output.Message = message;
                    try
                    {
                        SendHl7Message(message, host, port, mllpconfirm, hl7PACS.idChiDinh.ToString());
                        // 30000 ms in 100 ms steps allows at most 300 polls, and the loop exits as
                        // soon as a callback clears _isSending. After a timeout isConfirm is still
                        // false, so the call reports failure.
                        int timeout = 30000;
                        // Hàm while rất quan trọng, yêu cầu giữ lại để đảm bảo dịch vụ chỉ được tính tiền, lưu database khi đã gửi xong thông tin chỉ định qua RIS 
                        while (_isSending && timeout > 0)
                        {
                            Thread.Sleep(100);
                            timeout -= 100;
                        }
                        Logging.Debug(string.Format("_isSending: {0}; isConfirm: {1};idChiDinh {2}", _isSending, isConfirm, hl7PACS.idChiDinh));
                        // A timeout, a failed connect, a refused reply and a reply without "ACK"
                        // all end here as "Send false".
                        if (!isConfirm)
                        {
                            output.Success = false;
                            output.Error = new Exception("Send false");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.Error(ex, null);
                        output.Success = false;
                        output.Error = ex;
                    }


                }
                else
                {
                    output.Success = false;
                    output.Error = new Exception("message is null");
                    Logging.Error("message is null");
                }
                // The client is disconnected after every attempt, whether or not a callback
                // already did so; the object is kept so the next call can compare its endpoint.
                if (client != null)
                {
                    client.Disconnect();
                }
                return output;
            }
        }

        public static Output SendOrderToSancy(HL7PACS hl7PACS, HL7Client client)
        {
            return SendOrderToSancy(hl7PACS, client, VersionV2.V24);
        }

        /// <summary>
        /// Synchronous path on an HL7Client that is already connected. It sends the NW order and,
        /// only if that succeeds, sends the CM/SC status message on the same client. Output.Message
        /// holds the last message built, which is the confirm after a successful first send. A
        /// client that is null or not connected fails with "client is null" before anything is
        /// built.
        /// </summary>
        public static Output SendOrderToSancy(HL7PACS hl7PACS, HL7Client client, VersionV2 version = VersionV2.V24)
        {
            Output output = new Output() { Success = true };
            try
            {
                if (client == null || !client.IsConnect)
                {
                    output.Success = false;
                    output.Error = new Exception("client is null");
                    return output;
                }
                string message = CreateRequest(hl7PACS, null, OrderControl.NW, version);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    output.Message = message;
                    if (client.Send(message))
                    {

                        message = CreateRequest(hl7PACS, OrderStatus.CM, OrderControl.SC, version);
                        output.Message = message;
                        // The confirm is sent only after the order was accepted by Send, and its
                        // failure alone marks the whole call as failed.
                        if (!client.Send(message))
                        {
                            output.Success = false;
                            output.Error = new Exception("Không thể gởi dữ liệu confirm sang server PACS\n" + client.GetLastError());
                        }
                        else
                        {
                            output.Success = true;
                            output.Error = null;
                        }

                    }
                    else
                    {
                        output.Success = false;
                        output.Error = new Exception("Không thể gởi dữ liệu sang server PACS\n" + client.GetLastError());
                    }
                }
                else
                {
                    output.Success = false;
                    output.Error = new Exception("message is null");
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                output.Success = false;
                output.Error = ex;
            }

            return output;
        }

        /// <summary>
        /// Sends caller-supplied text unchanged. The text is recorded in Output even when the send
        /// fails, and blank text is rejected without touching the client.
        /// </summary>
        public static Output Send(HL7Client client, string message)
        {
            Output output = new Output() { Success = true };
            try
            {
                output.Message = message;
                if (client == null)
                {
                    Logging.LogError(nameof(SendSANCY), "client is null", "Send(HL7Client,string)");
                    output.Success = false;
                    output.Error = new Exception("client is null");
                    return output;
                }
                if (!string.IsNullOrWhiteSpace(message))
                {
                    Logging.Log(nameof(SendSANCY), "Start send: '" + message + "' to " + client.HostReceive);
                    if (client.Send(message))
                    {
                        Logging.Log(nameof(SendSANCY), "Sending: '" + message + "' to " + client.HostReceive + " thành công.\nEnd.");
                        output.Success = true;
                        output.Error = null;
                    }
                    else
                    {
                        Logging.LogError(nameof(SendSANCY), "Send: '" + message + "' to " + client.HostReceive + " không thành công", "Send(HL7Client,string)");
                        output.Success = false;
                        output.Error = new Exception("Send: '" + message + "' to " + client.HostReceive + " không thành công\n" + client.GetLastError());
                    }
                }
                else
                {
                    Logging.LogError(nameof(SendSANCY), "message is null", "Send(HL7Client,string)");
                    output.Success = false;
                    output.Error = new Exception("message is null");
                }
            }

            catch (Exception ex)
            {
                Logging.LogError(ex);
                output.Success = false;
                output.Error = ex;
            }

            return output;
        }

        public static Output SendCancelOrderToSancy(HL7PACS hl7PACS, string host, int port)
        {
            Output output = new Output() { Success = true };
            try
            {
                // A fresh HL7Client is opened for each cancel. The message is built only after
                // Connect reports success, by delegating to the overload below.
                HL7Client client = new HL7Client(new HostReceive() { Host = host, Port = port });
                bool success = client.Connect(host, port);
                if (success)
                {
                    output = SendCancelOrderToSancy(hl7PACS, client);

                }
                else
                {
                    output.Success = false;
                    output.Error = new Exception("Không kết nối được server PACS");
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                output.Success = false;
                output.Error = ex;
            }
            return output;
        }
        /// <summary>
        /// Builds the cancel with control CA. Because orderStatus is null, the status is SC, and
        /// the three-argument call binds to the 2.4 builder.
        /// </summary>
        public static Output SendCancelOrderToSancy(HL7PACS hl7PACS, HL7Client client)
        {
            Output output = new Output() { Success = true };
            try
            {
                if (client != null && client.IsConnect)
                {
                    string message = CreateRequest(hl7PACS, null, OrderControl.CA);
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        output.Message = message;
                        if (client.Send(message))
                        {
                            output.Success = true;
                            output.Error = null;
                        }
                        else
                        {
                            output.Success = false;
                            output.Error = new Exception("Không thể gởi dữ liệu sang server PACS");
                        }
                    }
                    else
                    {
                        output.Success = false;
                        output.Error = new Exception("message is null");
                    }
                }
                else
                {
                    output.Success = false;
                    output.Error = new Exception("Không kết nối được server PACS");
                }

            }
            catch (Exception ex)
            {
                Logging.Error(ex, null);
                output.Success = false;
                output.Error = ex;
            }
            return output;
        }


        /// <summary>
        /// Same connect-then-send pattern as the cancel, but the message uses control SC with
        /// status DC, always in version 2.4, and nothing follows it.
        /// </summary>
        public static Output SendDiscontinuedOrderToSancy(HL7PACS hl7PACS, string host, int port)
        {
            Output output = new Output() { Success = true };
            try
            {
                HL7Client client = new HL7Client(new HostReceive() { Host = host, Port = port });
                bool success = client.Connect(host, port);
                if (success)
                {
                    string message = CreateRequest(hl7PACS, OrderStatus.DC, OrderControl.SC);
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        output.Message = message;
                        if (client.Send(message))
                        {
                            output.Success = true;
                        }
                        else
                        {
                            output.Success = false;
                            output.Error = new Exception("Không thể gởi dữ liệu sang server PACS");
                        }
                    }
                    else
                    {
                        output.Success = false;
                        output.Error = new Exception("message is null");
                    }
                }
                else
                {
                    output.Success = false;
                    output.Error = new Exception("Không kết nối được server PACS");
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                output.Success = false;
                output.Error = ex;
            }
            return output;
        }
        /// <summary>
        /// Builds the same ORM^O01 order in version 2.3.1 with its own mapping. The full patient
        /// name goes unsplit, soTheBHYT becomes the PID patient ID and CccdNumber the alternate ID.
        /// It adds a fixed race, country code VNM, character set UNICODE, a counted message control
        /// ID and an OBR priority of Y or N. It returns an empty string on a null record, a blank
        /// idBenhNhan or an exception, and segments end in Environment.NewLine.
        /// </summary>
        public static string CreateRequest2_3_1(HL7PACS _hl7PACS, OrderStatus? orderStatus, OrderControl orderControl = OrderControl.NW)
        {
            try
            {

                if (_hl7PACS != null)
                {
                    if (string.IsNullOrWhiteSpace(_hl7PACS.idBenhNhan))
                    {
                        return "";
                    }
                    // The counter is checked for 9999 before the pre-increment below, which keeps
                    // it in 1..9999. After 9999 the next ID ends in 0001.
                    if (_messageControlNumber == 9999)
                    {
                        _messageControlNumber = 0;
                    }
                    var parser = new PipeParser();
                    NHapi.Model.V231.Message.ORM_O01 messageV231 = (NHapi.Model.V231.Message.ORM_O01)parser.InstantiateMessage("ORM_O01", "2.3.1", false);
                    IMessage messageV2 = messageV231;

                    //=========================> MSH -MESSAGE HEADER SEGMENT <========================= //
                    messageV231.MSH.FieldSeparator.Value = "|";
                    messageV231.MSH.EncodingCharacters.Value = "^~\\&";
                    messageV231.MSH.SendingApplication.NamespaceID.Value = _hl7PACS.tenPhanMemHIS;
                    // tenCoSo falls back to "HIS" when null or whitespace, while tenPhanMemPACS
                    // falls back to "PACS" only when it is exactly empty.
                    messageV231.MSH.SendingFacility.NamespaceID.Value =  string.IsNullOrWhiteSpace(_hl7PACS.tenCoSo)? "HIS":_hl7PACS.tenCoSo ;

                    messageV231.MSH.ReceivingApplication.NamespaceID.Value = _hl7PACS.tenPhanMemPACS == "" ? "PACS" : _hl7PACS.tenPhanMemPACS;
                    messageV231.MSH.ReceivingFacility.NamespaceID.Value = "RIS";
                    NHapi.Model.V231.Datatype.TS timestamp = new NHapi.Model.V231.Datatype.TS(messageV2);
                    timestamp.TimeOfAnEvent.SetLongDateWithSecond(DateTime.Now);
                    messageV231.MSH.DateTimeOfMessage = timestamp;
                    messageV231.MSH.MessageType = new NHapi.Model.V231.Datatype.MSG(messageV2);
                    messageV231.MSH.MessageType.MessageType.Value = "ORM";
                    messageV231.MSH.MessageType.TriggerEvent.Value = "O01";
                    // The control ID is yyMMdd from the local clock followed by the counter padded
                    // to four digits, so the fifth message of a run ends in 0005.
                    messageV231.MSH.MessageControlID.Value = DateTime.Now.ToString("yyMMdd") + (++_messageControlNumber).ToString().PadLeft(4, '0');
                    messageV231.MSH.ProcessingID.ProcessingID.Value = "P";
                    messageV231.MSH.VersionID.VersionID.Value = "2.3.1";
                    //Thêm CountryCode đất nước
                    messageV231.MSH.CountryCode.Value = "VNM";
                    var characterSet = new NHapi.Model.V231.Datatype.ID(messageV2, 0);
                    characterSet.Value = "UNICODE";
                    messageV231.MSH.CharacterSet = new NHapi.Model.V231.Datatype.ID[] { characterSet };

                    //=========================> PATIENT- COMMON ORDER SEGMENT <========================= //
                    messageV231.PATIENT.PID.SetIDPID.Value = "1";
                    messageV231.PATIENT.PID.PatientID.ID.Value = _hl7PACS.soTheBHYT;
                    NHapi.Model.V231.Datatype.CX patientIdentifierList = new NHapi.Model.V231.Datatype.CX(messageV2);
                    patientIdentifierList.ID.Value = _hl7PACS.idBenhNhan;
                    messageV231.PATIENT.PID.PatientIdentifierList = new NHapi.Model.V231.Datatype.CX[] { patientIdentifierList };
                    NHapi.Model.V231.Datatype.CX altPatientIdentifierList = new NHapi.Model.V231.Datatype.CX(messageV2);
                    altPatientIdentifierList.ID.Value = _hl7PACS.CccdNumber;
                    messageV231.PATIENT.PID.AlternatePatientIDPID = new NHapi.Model.V231.Datatype.CX[] { altPatientIdentifierList };
                    NHapi.Model.V231.Datatype.XPN patientName = new NHapi.Model.V231.Datatype.XPN(messageV2);
                    // Unlike the 2.4 builder, the whole hoTenBenhNhan goes into the family-name
                    // component without splitting.
                    patientName.FamilyName.Value = _hl7PACS.hoTenBenhNhan;//TEXT
                    messageV231.PATIENT.PID.PatientName = new NHapi.Model.V231.Datatype.XPN[] { patientName };
                    string ngaySinh = _hl7PACS.ngaySinh;
                    // Same bare-year rule as the 2.4 builder: a four-character YYYY becomes
                    // YYYY0101.
                    if (ngaySinh.Length == 4)
                    {
                        ngaySinh = ngaySinh.PadLeft(4, '0');
                        ngaySinh = ngaySinh.Substring(0, 4) + "0101";
                    }
                    messageV231.PATIENT.PID.DateTimeOfBirth.TimeOfAnEvent.Value = ngaySinh;
                    messageV231.PATIENT.PID.Sex.Value = _hl7PACS.gioiTinh.ToString();
                    NHapi.Model.V231.Datatype.CE race = new NHapi.Model.V231.Datatype.CE(messageV2);
                    race.Identifier.Value = "Kinh";
                    messageV231.PATIENT.PID.Race = new NHapi.Model.V231.Datatype.CE[] { race };
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.diaChiBenhNhan))
                    {
                        var patientaddress = new NHapi.Model.V231.Datatype.XAD(messageV2);
                        patientaddress.StreetAddress.Value = _hl7PACS.diaChiBenhNhan.Trim();
                        messageV231.PATIENT.PID.PatientAddress = new NHapi.Model.V231.Datatype.XAD[] { patientaddress };

                    }
                    // Passing PhoneNumberHomeRepetitionsUsed as the index asks for the next unused
                    // repetition, which on a fresh message is the first.
                    var phone = messageV231.PATIENT.PID.GetPhoneNumberHome(messageV231.PATIENT.PID.PhoneNumberHomeRepetitionsUsed);
                    phone.Get9999999X99999CAnyText.Value = _hl7PACS.PhoneNumber;
                    messageV231.PATIENT.PID.SSNNumberPatient.Value = _hl7PACS.SmartCardNumber;

                    //PD1
                    messageV231.PATIENT.PD1.PublicityCode.Identifier.Value = $"{_hl7PACS.idDotVaoVien:000000000000}";

                    //PV1
                    messageV231.PATIENT.PATIENT_VISIT.PV1.SetIDPV1.Value = "1";
                    messageV231.PATIENT.PATIENT_VISIT.PV1.PatientClass.Value = _hl7PACS.loaiBenhNhan.ToString();

                    //=========================> COMMON ORDER SEGMENT <========================= // 

                    //ORC
                    messageV231.GetORDER().ORC.OrderControl.Value = orderControl.ToString();
                    messageV231.GetORDER().ORC.PlacerOrderNumber.EntityIdentifier.Value = _hl7PACS.idChiDinh.ToString();
                    messageV231.GetORDER().ORC.OrderStatus.Value = orderStatus == null ? OrderStatus.SC.ToString() : orderStatus.ToString();
                    messageV231.GetORDER().ORC.QuantityTiming.Quantity.Quantity.Value = "1";
                    if (_hl7PACS.thoiGianChiDinh != null)
                    {
                        messageV231.GetORDER().ORC.DateTimeOfTransaction.TimeOfAnEvent.SetLongDateWithSecond(_hl7PACS.thoiGianChiDinh.Value);
                    }
                    else
                    {
                        messageV231.GetORDER().ORC.DateTimeOfTransaction.TimeOfAnEvent.SetLongDateWithSecond(DateTime.Now);
                    }
                    var refDr = new NHapi.Model.V231.Datatype.XCN(messageV2);
                    refDr.IDNumber.Value = _hl7PACS.maBacSiChiDinh;
                    refDr.GivenName.Value = _hl7PACS.hoTenBacSiChiDinh;
                    messageV231.GetORDER().ORC.OrderingProvider = new NHapi.Model.V231.Datatype.XCN[] { refDr };
                    messageV231.GetORDER().ORC.EnteringOrganization.Identifier.Value = _hl7PACS.tenKhoaPhong;

                    if (!string.IsNullOrWhiteSpace(_hl7PACS.maPhongThucHien) || !string.IsNullOrWhiteSpace(_hl7PACS.tenPhongThucHien))
                    {
                        messageV231.GetORDER().ORC.EntererSLocation.PointOfCare.Value = _hl7PACS.maPhongThucHien;
                        messageV231.GetORDER().ORC.EntererSLocation.Room.Value = _hl7PACS.tenPhongThucHien;
                    }
                    // Trường EnteringDevice: ID máy ghi nhận chỉ định dịch vụ (ID thiết bị hoặc phòng máy ghi nhận chỉ định HIS tạo ra)
                    if (!string.IsNullOrWhiteSpace(_hl7PACS.EnteringDevice))
                    {
                        messageV231.GetORDER().ORC.EnteringDevice.Identifier.Value = _hl7PACS.EnteringDevice;
                    }
                    //end

                    //OBR
                    messageV231.GetORDER().ORDER_DETAIL.OBR.SetIDOBR.Value = "1";
                    messageV231.GetORDER().ORDER_DETAIL.OBR.PlacerOrderNumber.EntityIdentifier.Value = _hl7PACS.idChiDinh.ToString();
                    messageV231.GetORDER().ORDER_DETAIL.OBR.UniversalServiceID.Identifier.Value = _hl7PACS.maVienPhiChiDinh;
                    //Tên dịch vụ
                    messageV231.GetORDER().ORDER_DETAIL.OBR.UniversalServiceID.Text.Value = _hl7PACS.tenVienPhiChiDinh;
                    // doUuTien S maps to "Y" and every other value to "N", while the
                    // quantity/timing priority below is always "N".
                    messageV231.GetORDER().ORDER_DETAIL.OBR.PriorityOBR.Value = _hl7PACS.doUuTien == DoUuTien.S ? "Y" : "N";
                    // RequestedDateTime and the quantity/timing start both use minute precision,
                    // yyyyMMddHHmm, from the local clock.
                    messageV231.GetORDER().ORDER_DETAIL.OBR.RequestedDateTime.TimeOfAnEvent.Value = DateTime.Now.ToString("yyyyMMddHHmm");
                    messageV231.GetORDER().ORDER_DETAIL.OBR.RelevantClinicalInfo.Value = _hl7PACS.tenVienPhiChiDinh;//TEXT
                    messageV231.GetORDER().ORDER_DETAIL.OBR.GetOrderingProvider(0).IDNumber.Value = _hl7PACS.maBacSiChiDinh;
                    messageV231.GetORDER().ORDER_DETAIL.OBR.GetOrderingProvider(0).GivenName.Value = _hl7PACS.hoTenBacSiChiDinh;
                    //Thêm bác sĩ
                    messageV231.GetORDER().ORDER_DETAIL.OBR.GetOrderingProvider(0).DegreeEgMD.Value = "BS";
                    messageV231.GetORDER().ORDER_DETAIL.OBR.PlacerField1.Value = _hl7PACS.idChiDinh.ToString();
                    //Mã khoa phòng chuyển sang 
                    messageV231.GetORDER().ORDER_DETAIL.OBR.FillerField1.Value = _hl7PACS.maKhoaPhong;
                    string modality = _hl7PACS.modality;

                    //+ Trường DiagnosticServSectID: định danh loại thiết bị/ giao thức thực hiện dịch vụ (NM/CT/MR/US… hoặc mapping Service ID tuỳ đặc thù quy trình của bệnh viện)
                    if (string.IsNullOrWhiteSpace(modality))
                    {
                        // Same inference as the 2.4 builder with two extra keywords: "cộng hưởng
                        // từ" also gives MR and "clvt" also gives CT.
                        if (_hl7PACS.tenVienPhiChiDinh.ToLower().Contains("siêu âm"))
                        {
                            modality = "US";
                        }
                        else
                        if (_hl7PACS.tenVienPhiChiDinh.ToUpper().Contains("MRI") || _hl7PACS.tenVienPhiChiDinh.ToLower().Contains("cộng hưởng từ"))
                        {
                            modality = "MR";
                        }
                        else
                        if (_hl7PACS.tenVienPhiChiDinh.ToLower().Contains("x quang"))
                        {
                            modality = "DX";
                        }
                        else
                        if (_hl7PACS.tenVienPhiChiDinh.ToLower().Contains("ct scan") || _hl7PACS.tenVienPhiChiDinh.ToLower().Contains("clvt"))
                        {
                            modality = "CT";
                        }
                    }

                    //end
                    messageV231.GetORDER().ORDER_DETAIL.OBR.DiagnosticServSectID.Value = modality;
                    messageV231.GetORDER().ORDER_DETAIL.OBR.ResultStatus.Value = "F";//fix là F
                    // The TQ is built whole and set as the only OBR quantity/timing repetition.
                    var quantityTiming = new NHapi.Model.V231.Datatype.TQ(messageV2);
                    quantityTiming.Quantity.Quantity.Value = "1";
                    quantityTiming.StartDateTime.TimeOfAnEvent.Value = DateTime.Now.ToString("yyyyMMddHHmm");
                    quantityTiming.Priority.Value = "N";//fix là N
                    messageV231.GetORDER().ORDER_DETAIL.OBR.QuantityTiming = new NHapi.Model.V231.Datatype.TQ[] { quantityTiming };
                    NHapi.Model.V231.Datatype.CE reasonForStudy = new NHapi.Model.V231.Datatype.CE(messageV2);
                    // Code and text are joined by a dash with stray dashes trimmed, so a code
                    // alone gives just the code. The 2.4 builder uses a colon here instead.
                    reasonForStudy.Text.Value = (_hl7PACS.maChanDoan + "-" + _hl7PACS.chanDoan).Trim('-');
                    messageV231.GetORDER().ORDER_DETAIL.OBR.ReasonForStudy = new NHapi.Model.V231.Datatype.CE[] { reasonForStudy };
                    // Trailing CRs are trimmed and exactly one is restored, then every CR becomes
                    // Environment.NewLine. On Windows the segments therefore end in CRLF, unlike
                    // the lone CR of the 2.4 builder.
                    string message = messageV231.ToString().Trim('\r') + '\r';
                    message = message.Replace("\r", Environment.NewLine);
                    try
                    {
                        Logging.Log(_hl7PACS, message);
                    }
                    catch { }
                    return message;

                }
                else
                {
                    Exception ex = new Exception("HL7PACS is null");
                    Logging.Error(ex, null);
                }

            }
            catch (Exception ex)
            {
                Logging.Error(ex, null);
            }
            return "";
        }
        /// <summary>
        /// Version dispatcher: V231 goes to CreateRequest2_3_1, anything else to the
        /// three-parameter 2.4 builder. The inner three-argument call resolves to that overload
        /// rather than back to this one, because C# prefers the candidate that needs no default
        /// arguments.
        /// </summary>
        public static string CreateRequest(HL7PACS _hl7PACS, OrderStatus? orderStatus, OrderControl orderControl = OrderControl.NW, VersionV2 Version = VersionV2.V24)
        {
            if (Version == VersionV2.V231)
            {
                return CreateRequest2_3_1(_hl7PACS, orderStatus, orderControl);
            }
            else
            {
                return CreateRequest(_hl7PACS, orderStatus, orderControl);
            }
        }
        /// <summary>
        /// Shared by every CreateRequest2_3_1 call in the process and advanced only when a 2.3.1
        /// header is built.
        /// </summary>
        private static int _messageControlNumber = 0;
        /// <summary>
        /// Splits a full name on single spaces. The first word goes to Ho and the last to Ten, and
        /// the non-blank words between them are joined by single spaces into ChuLot. "A B C D"
        /// gives "A", "B C", "D"; "A B" gives "A", "", "B"; a one-word name goes wholly into Ten.
        /// Doubled spaces are dropped because the empty entries Split yields fall between first and
        /// last and the loop skips them.
        /// </summary>
        private static void SplitHoTen(string HoVaTen, ref string Ho, ref string ChuLot, ref string Ten)
        {
            // The outputs are cleared first, so callers that reuse the same variables never keep
            // parts of an earlier name.
            Ho = "";
            ChuLot = "";
            Ten = "";
            try
            {
                if (string.IsNullOrWhiteSpace(HoVaTen))
                {
                    Ho = "";
                    ChuLot = "";
                    Ten = "";
                    return;
                }
                HoVaTen = HoVaTen.Trim();
                string[] HV = HoVaTen.Trim().Split(' ');
                int len = HV.Length;
                if (len > 1)
                {
                    if (len == 2)
                    {
                        Ho = HV[0].Trim();
                        Ten = HV[len - 1].Trim();


                    }
                    else
                    {
                        Ho = HV[0].Trim();
                        Ten = HV[len - 1].Trim();
                        for (int i = 1; i < len - 1; i++)
                        {
                            var lot = HV[i].Trim();
                            if (!string.IsNullOrWhiteSpace(lot))
                            {
                                ChuLot += lot + " ";
                            }
                        }
                        ChuLot = ChuLot.Trim();

                    }
                }
                else
                {
                    Ten = HoVaTen;
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex, ex.ToString(), "SplitHoTen(string, ref string, ref string, ref string)");
            }
        }

        /// <summary>
        /// Lenient parse used for years. Blank text gives 0, and text Convert.ToInt32 cannot read,
        /// including values too large for Int32, is logged and gives Int32.MinValue. Otherwise it
        /// returns the parsed number, so callers always get a value and never an exception.
        /// </summary>
        private static int ToInt32(string data)
        {
            Int32 kq = Int32.MinValue;
            try
            {
                if (string.IsNullOrWhiteSpace(data))
                {
                    kq = 0;
                }
                else
                    kq = Convert.ToInt32(data);
            }
            catch (Exception ex)
            {
                Logging.LogError(ex, ex.ToString(), "ToInt32(string data)");
            }
            return kq;
        }
    }
}
