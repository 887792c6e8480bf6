// Stand-in for nHapi's NHapi.Model.V24 datatypes (nHapi is not served by the NuGet registry here):
// only the components that TormeVia's SendSANCY sets, at their HL7 positions.
using NHapi.Base.Model;

namespace NHapi.Model.V24.Datatype
{
    public class MSG : Composite
    {
        public MSG(IMessage message) : base(message) { }
        public Primitive MessageCode => Get<Primitive>(1);
        public Primitive TriggerEvent => Get<Primitive>(2);
    }

    public class HD : Composite
    {
        public HD(IMessage message) : base(message) { }
        public Primitive NamespaceID => Get<Primitive>(1);
    }

    public class VID : Composite
    {
        public VID(IMessage message) : base(message) { }
        public Primitive VersionID => Get<Primitive>(1);
    }

    public class TS : Composite
    {
        public TS(IMessage message) : base(message) { }
        public DateTimePrimitive Time => Get<DateTimePrimitive>(1);
    }

    public class XPN : Composite
    {
        public XPN(IMessage message) : base(message) { }
        public FN FamilyName => Get<FN>(1);
        public Primitive GivenName => Get<Primitive>(2);
    }

    public class FN : Composite
    {
        public FN(IMessage message) : base(message) { }
        public Primitive Surname => Get<Primitive>(1);
    }

    public class CX : Composite
    {
        public CX(IMessage message) : base(message) { }
        public Primitive IDNumber => Get<Primitive>(1);
    }

    public class XAD : Composite
    {
        public XAD(IMessage message) : base(message) { }
        public SAD StreetAddress => Get<SAD>(1);
    }

    public class SAD : Composite
    {
        public SAD(IMessage message) : base(message) { }
        public Primitive StreetOrMailingAddress => Get<Primitive>(1);
    }

    public class XON : Composite
    {
        public XON(IMessage message) : base(message) { }
        public Primitive OrganizationName => Get<Primitive>(1);
    }

    public class CE : Composite
    {
        public CE(IMessage message) : base(message) { }
        public Primitive Identifier => Get<Primitive>(1);
        public Primitive Text => Get<Primitive>(2);
    }

    public class PL : Composite
    {
        public PL(IMessage message) : base(message) { }
        public Primitive PointOfCare => Get<Primitive>(1);
        public Primitive Room => Get<Primitive>(2);
        public Primitive Bed => Get<Primitive>(3);
    }

    public class XCN : Composite
    {
        public XCN(IMessage message) : base(message) { }
        public FN FamilyName => Get<FN>(2);
        public Primitive GivenName => Get<Primitive>(3);
    }

    public class EI : Composite
    {
        public EI(IMessage message) : base(message) { }
        public Primitive EntityIdentifier => Get<Primitive>(1);
    }

    public class TQ : Composite
    {
        public TQ(IMessage message) : base(message) { }
        public TS StartDateTime => Get<TS>(4);
        public Primitive Priority => Get<Primitive>(6);
    }

    public class FT : Primitive
    {
        public FT(IMessage message) : base(message) { }
    }
}
