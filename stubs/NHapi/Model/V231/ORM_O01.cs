// Stand-in for nHapi's NHapi.Model.V231 ORM_O01 message and its groups (nHapi is not served by the NuGet registry here).
using NHapi.Base.Model;
using NHapi.Model.V231.Group;
using NHapi.Model.V231.Segment;

namespace NHapi.Model.V231.Message
{
    public class ORM_O01 : MessageBase
    {
        public ORM_O01() : base(3) { }
        public MSH MSH => Get<MSH>(0);
        public ORM_O01_PATIENT PATIENT => Get<ORM_O01_PATIENT>(1);
        public ORM_O01_ORDER GetORDER() => Get<ORM_O01_ORDER>(2);
    }
}

namespace NHapi.Model.V231.Group
{
    public class ORM_O01_PATIENT : GroupBase
    {
        public ORM_O01_PATIENT(IMessage message) : base(message, 3) { }
        public PID PID => Get<PID>(0);
        public PD1 PD1 => Get<PD1>(1);
        public ORM_O01_PATIENT_VISIT PATIENT_VISIT => Get<ORM_O01_PATIENT_VISIT>(2);
    }

    public class ORM_O01_PATIENT_VISIT : GroupBase
    {
        public ORM_O01_PATIENT_VISIT(IMessage message) : base(message, 1) { }
        public PV1 PV1 => Get<PV1>(0);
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
