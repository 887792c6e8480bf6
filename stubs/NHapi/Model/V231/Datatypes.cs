// Stand-in for nHapi's NHapi.Model.V231 datatypes (nHapi is not served by the NuGet registry here):
// only the components that TormeVia's SendSANCY sets, at their HL7 positions.
using NHapi.Base.Model;

namespace NHapi.Model.V231.Datatype
{
    public class TS : Composite
    {
        public TS(IMessage message) : base(message) { }
        public DateTimePrimitive TimeOfAnEvent => Get<DateTimePrimitive>(1);
    }

    public class MSG : Composite
    {
        public MSG(IMessage message) : base(message) { }
        public Primitive MessageType => Get<Primitive>(1);
        public Primitive TriggerEvent => Get<Primitive>(2);
    }

    public class HD : Composite
    {
        public HD(IMessage message) : base(message) { }
        public Primitive NamespaceID => Get<Primitive>(1);
    }

    public class PT : Composite
    {
        public PT(IMessage message) : base(message) { }
        public Primitive ProcessingID => Get<Primitive>(1);
    }

    public class VID : Composite
    {
        public VID(IMessage message) : base(message) { }
        public Primitive VersionID => Get<Primitive>(1);
    }

    public class ID : Primitive
    {
        public ID(IMessage message) : base(message) { }
        /// <summary>
        /// This stub ignores the table number, while nHapi's ID keeps it as the field's HL7 table.
        /// </summary>
        public ID(IMessage message, int table) : base(message) { }
    }

    public class CX : Composite
    {
        public CX(IMessage message) : base(message) { }
        public Primitive ID => Get<Primitive>(1);
    }

    public class XPN : Composite
    {
        public XPN(IMessage message) : base(message) { }
        public Primitive FamilyName => Get<Primitive>(1);
    }

    public class XAD : Composite
    {
        public XAD(IMessage message) : base(message) { }
        public Primitive StreetAddress => Get<Primitive>(1);
    }

    public class CE : Composite
    {
        public CE(IMessage message) : base(message) { }
        public Primitive Identifier => Get<Primitive>(1);
        public Primitive Text => Get<Primitive>(2);
    }

    public class XTN : Composite
    {
        public XTN(IMessage message) : base(message) { }
        public Primitive Get9999999X99999CAnyText => Get<Primitive>(1);
    }

    public class EI : Composite
    {
        public EI(IMessage message) : base(message) { }
        public Primitive EntityIdentifier => Get<Primitive>(1);
    }

    public class TQ : Composite
    {
        public TQ(IMessage message) : base(message) { }
        public CQ Quantity => Get<CQ>(1);
        public TS StartDateTime => Get<TS>(4);
        public Primitive Priority => Get<Primitive>(6);
    }

    public class CQ : Composite
    {
        public CQ(IMessage message) : base(message) { }
        public Primitive Quantity => Get<Primitive>(1);
    }

    public class XCN : Composite
    {
        public XCN(IMessage message) : base(message) { }
        public Primitive IDNumber => Get<Primitive>(1);
        public Primitive GivenName => Get<Primitive>(3);
        public Primitive DegreeEgMD => Get<Primitive>(7);
    }

    public class PL : Composite
    {
        public PL(IMessage message) : base(message) { }
        public Primitive PointOfCare => Get<Primitive>(1);
        public Primitive Room => Get<Primitive>(2);
    }
}
