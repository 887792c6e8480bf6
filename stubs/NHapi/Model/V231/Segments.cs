// Stand-in for nHapi's NHapi.Model.V231 segments (nHapi is not served by the NuGet registry here):
// only the fields that TormeVia's SendSANCY sets, at their HL7 positions.
using NHapi.Base.Model;
using NHapi.Model.V231.Datatype;

namespace NHapi.Model.V231.Segment
{
    public class MSH : SegmentBase
    {
        public MSH(IMessage message) : base(message) { }
        public Primitive FieldSeparator => Field<Primitive>(1);
        public Primitive EncodingCharacters => Field<Primitive>(2);
        public HD SendingApplication => Field<HD>(3);
        public HD SendingFacility => Field<HD>(4);
        public HD ReceivingApplication => Field<HD>(5);
        public HD ReceivingFacility => Field<HD>(6);
        /// <summary>
        /// The setters here replace the whole field; nHapi's segment properties are get-only and
        /// are filled through their components.
        /// </summary>
        public TS DateTimeOfMessage { get { return Field<TS>(7); } set { Set(7, value); } }
        public MSG MessageType { get { return Field<MSG>(9); } set { Set(9, value); } }
        public Primitive MessageControlID => Field<Primitive>(10);
        public PT ProcessingID => Field<PT>(11);
        public VID VersionID => Field<VID>(12);
        public Primitive CountryCode => Field<Primitive>(17);
        public ID[] CharacterSet { set { Set(18, value); } }
    }

    public class PID : SegmentBase
    {
        public PID(IMessage message) : base(message) { }
        public Primitive SetIDPID => Field<Primitive>(1);
        public CX PatientID => Field<CX>(2);
        public CX[] PatientIdentifierList { set { Set(3, value); } }
        public CX[] AlternatePatientIDPID { set { Set(4, value); } }
        public XPN[] PatientName { set { Set(5, value); } }
        public TS DateTimeOfBirth => Field<TS>(7);
        public Primitive Sex => Field<Primitive>(8);
        public CE[] Race { set { Set(10, value); } }
        public XAD[] PatientAddress { set { Set(11, value); } }
        public XTN GetPhoneNumberHome(int rep) => Field<XTN>(13, rep);
        public int PhoneNumberHomeRepetitionsUsed => RepetitionsUsed(13);
        public Primitive SSNNumberPatient => Field<Primitive>(19);
    }

    public class PD1 : SegmentBase
    {
        public PD1(IMessage message) : base(message) { }
        public CE PublicityCode => Field<CE>(11);
    }

    public class PV1 : SegmentBase
    {
        public PV1(IMessage message) : base(message) { }
        public Primitive SetIDPV1 => Field<Primitive>(1);
        public Primitive PatientClass => Field<Primitive>(2);
    }

    public class ORC : SegmentBase
    {
        public ORC(IMessage message) : base(message) { }
        public Primitive OrderControl => Field<Primitive>(1);
        public EI PlacerOrderNumber => Field<EI>(2);
        public Primitive OrderStatus => Field<Primitive>(5);
        public TQ QuantityTiming => Field<TQ>(7);
        public TS DateTimeOfTransaction => Field<TS>(9);
        public XCN[] OrderingProvider { set { Set(12, value); } }
        public PL EntererSLocation => Field<PL>(13);
        public CE EnteringOrganization => Field<CE>(17);
        public CE EnteringDevice => Field<CE>(18);
    }

    public class OBR : SegmentBase
    {
        public OBR(IMessage message) : base(message) { }
        public Primitive SetIDOBR => Field<Primitive>(1);
        public EI PlacerOrderNumber => Field<EI>(2);
        public CE UniversalServiceID => Field<CE>(4);
        public Primitive PriorityOBR => Field<Primitive>(5);
        public TS RequestedDateTime => Field<TS>(6);
        public Primitive RelevantClinicalInfo => Field<Primitive>(13);
        public XCN GetOrderingProvider(int rep) => Field<XCN>(16, rep);
        public Primitive PlacerField1 => Field<Primitive>(18);
        public Primitive FillerField1 => Field<Primitive>(20);
        public Primitive DiagnosticServSectID => Field<Primitive>(24);
        public Primitive ResultStatus => Field<Primitive>(25);
        public TQ[] QuantityTiming { set { Set(27, value); } }
        public CE[] ReasonForStudy { set { Set(31, value); } }
    }
}
