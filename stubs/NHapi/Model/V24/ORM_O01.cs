// Stand-in for nHapi's NHapi.Model.V24 ORM_O01 message and its groups (nHapi is not served by the NuGet registry here).
using NHapi.Base.Model;
using NHapi.Model.V24.Group;
using NHapi.Model.V24.Segment;

namespace NHapi.Model.V24.Message
{
    public class ORM_O01 : MessageBase
    {
        public ORM_O01() : base(3) { }
        public MSH MSH => Get<MSH>(0);
        public ORM_O01_PATIENT PATIENT => Get<ORM_O01_PATIENT>(1);
        public ORM_O01_ORDER GetORDER() => Get<ORM_O01_ORDER>(2);
    }
}

namespace NHapi.Model.V24.Group
{
    public class ORM_O01_PATIENT : GroupBase
    {
        public ORM_O01_PATIENT(IMessage message) : base(message, 5) { }
        public PID PID => Get<PID>(0);
        public PD1 PD1 => Get<PD1>(1);
        public NTE GetNTE() => Get<NTE>(2);
        public ORM_O01_PATIENT_VISIT PATIENT_VISIT => Get<ORM_O01_PATIENT_VISIT>(3);
        public ORM_O01_INSURANCE GetINSURANCE(int rep) => Get<ORM_O01_INSURANCE>(4, rep);
    }

    public class ORM_O01_PATIENT_VISIT : GroupBase
    {
        public ORM_O01_PATIENT_VISIT(IMessage message) : base(message, 2) { }
        public PV1 PV1 => Get<PV1>(0);
        public PV2 PV2 => Get<PV2>(1);
    }

    public class ORM_O01_INSURANCE : GroupBase
    {
        public ORM_O01_INSURANCE(IMessage message) : base(message, 1) { }
        public IN1 IN1 => Get<IN1>(0);
    }

    public class ORM_O01_ORDER : GroupBase
    {
        public ORM_O01_ORDER(IMessage message) : base(message, 2) { }
        public ORC ORC => Get<ORC>(0);
        public ORM_O01_ORDER_DETAIL ORDER_DETAIL => Get<ORM_O01_ORDER_DETAIL>(1);
    }

    public class ORM_O01_ORDER_DETAIL : GroupBase
    {
        public ORM_O01_ORDER_DETAIL(IMessage message) : base(message, 1) { }
        public OBR OBR => Get<OBR>(0);
    }
}
