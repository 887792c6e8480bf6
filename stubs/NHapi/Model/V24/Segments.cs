// Stand-in for nHapi's NHapi.Model.V24 segments (nHapi is not served by the NuGet registry here):
// only the fields that TormeVia's SendSANCY sets, at their HL7 positions.
using NHapi.Base.Model;
using NHapi.Model.V24.Datatype;

namespace NHapi.Model.V24.Segment
{
    public class MSH : SegmentBase
    {
        public MSH(IMessage message) : base(message) { }
        public Primitive FieldSeparator => Field<Primitive>(1);
        public Primitive EncodingCharacters => Field<Primitive>(2);
        public HD SendingApplication => Field<HD>(3);
        public HD SendingFacility => Field<HD>(4);
        public HD ReceivingApplication => Field<HD>(5);
        public TS DateTimeOfMessage => Field<TS>(7);
        /// <summary>
        /// The MessageType setter replaces field 9 outright; nHapi's segment properties are
        /// get-only and are filled through their components.
        /// </summary>
        public MSG MessageType { get { return Field<MSG>(9); } set { Set(9, value); } }
        public VID VersionID => Field<VID>(12);
        public Primitive SequenceNumber => Field<Primitive>(13);
    }

    public class PID : SegmentBase
    {
        public PID(IMessage message) : base(message) { }
        /// <summary>
        /// The array setters here replace every repetition of a field, whereas nHapi exposes
        /// repeating fields through methods that take a repetition index, not through settable
        /// arrays.
        /// </summary>
        public CX[] PatientIdentifierList { set { Set(3, value); } }
        public XPN[] PatientName { set { Set(5, value); } }
        public TS DateTimeOfBirth => Field<TS>(7);
        public Primitive AdministrativeSex => Field<Primitive>(8);
        public XAD[] PatientAddress { set { Set(11, value); } }
        public Primitive SSNNumberPatient => Field<Primitive>(19);
    }

    public class PD1 : SegmentBase
    {
        public PD1(IMessage message) : base(message) { }
        public CE PublicityCode => Field<CE>(11);
    }

    public class NTE : SegmentBase
    {
        public NTE(IMessage message) : base(message) { }
        public FT[] Comment { set { Set(3, value); } }
    }

    public class PV1 : SegmentBase
    {
        public PV1(IMessage message) : base(message) { }
        public Primitive PatientClass => Field<Primitive>(2);
        public PL AssignedPatientLocation => Field<PL>(3);
        public XCN GetReferringDoctor(int rep) => Field<XCN>(8, rep);
        public Primitive PatientType => Field<Primitive>(18);
        public CX VisitNumber => Field<CX>(19);
        public TS AdmitDateTime => Field<TS>(44);
    }

    public class PV2 : SegmentBase
    {
        public PV2(IMessage message) : base(message) { }
        public CE AdmitReason => Field<CE>(3);
    }

    public class IN1 : SegmentBase
    {
        public IN1(IMessage message) : base(message) { }
        public CE InsurancePlanID => Field<CE>(2);
        public CX[] InsuranceCompanyID { set { Set(3, value); } }
        public XON[] InsuranceCompanyName { set { Set(4, value); } }
        public Primitive PlanEffectiveDate => Field<Primitive>(12);
        public Primitive PlanExpirationDate => Field<Primitive>(13);
        public XAD[] InsuredSAddress { set { Set(19, value); } }
    }

    public class ORC : SegmentBase
    {
        public ORC(IMessage message) : base(message) { }
        public Primitive OrderControl => Field<Primitive>(1);
        public EI PlacerOrderNumber => Field<EI>(2);
        public EI FillerOrderNumber => Field<EI>(3);
        public Primitive OrderStatus => Field<Primitive>(5);
        public TQ GetQuantityTiming(int rep) => Field<TQ>(7, rep);
        public TS DateTimeOfTransaction => Field<TS>(9);
        public PL EntererSLocation => Field<PL>(13);
        public CE EnteringDevice => Field<CE>(18);
    }

    public class OBR : SegmentBase
    {
        public OBR(IMessage message) : base(message) { }
        public EI PlacerOrderNumber => Field<EI>(2);
        public CE UniversalServiceIdentifier => Field<CE>(4);
        public Primitive RelevantClinicalInformation => Field<Primitive>(13);
        public XCN GetOrderingProvider(int rep) => Field<XCN>(16, rep);
        public Primitive PlacerField1 => Field<Primitive>(18);
        public Primitive PlacerField2 => Field<Primitive>(19);
        public Primitive FillerField1 => Field<Primitive>(20);
        public Primitive FillerField2 => Field<Primitive>(21);
        public Primitive DiagnosticServSectID => Field<Primitive>(24);
        public TQ GetQuantityTiming(int rep) => Field<TQ>(27, rep);
        public Primitive TransportationMode => Field<Primitive>(30);
    }
}
