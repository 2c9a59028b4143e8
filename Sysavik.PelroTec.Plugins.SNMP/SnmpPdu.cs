/*
 * Models an SNMP PDU and its varbinds and converts it to and from BER. Encode writes the request
 * ID, error status, error index and varbinds, then encloses them in the PDU's type tag; Decode
 * reads the same layout back and replaces the varbinds. Each NamedValue pairs an ObjectIdentifier
 * with a SerializedValue, and SnmpPdu enumerates them through its VarBindList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// An SNMP PDU: type, request ID, error status and index, and the varbinds, which it
    /// enumerates.
    /// </summary>
    public class SnmpPdu : IEnumerable<NamedValue>
    {
        /// <summary>
        /// Seeded randomly once per process, so request IDs do not start from the same value on
        /// every run.
        /// </summary>
        private static int lastRequestId = new Random().Next();

        private readonly VarBindList varBindList = new VarBindList();
        private PduType pduType = PduType.Get;
        /// <summary>
        /// Each new PDU takes the next ID atomically. The mask clears the sign bit, so when the
        /// counter wraps from int.MaxValue to int.MinValue (0x80000000) the ID becomes 0 rather
        /// than negative.
        /// </summary>
        private int requestId = Interlocked.Increment(ref lastRequestId) & 0x7FFFFFFF;
        private int errorStatus;
        private int errorIndex;

        public VarBindList GetVarBindList()
        {
            return varBindList;
        }

        public PduType GetPduType()
        {
            return pduType;
        }

        public void SetPduType(PduType pduType)
        {
            this.pduType = pduType;
        }

        public int GetErrorStatus()
        {
            return errorStatus;
        }

        internal void Encode(ByteWriter writer)
        {
            // Offsets are recorded before each part so that Wrap can enclose it afterwards,
            // innermost first: each varbind as a SEQUENCE, then the list, then the whole PDU under
            // its type tag.
            int start = writer.Length;
            writer.WriteInteger(requestId);
            writer.WriteInteger(errorStatus);
            writer.WriteInteger(errorIndex);
            int list = writer.Length;
            foreach (NamedValue varBind in varBindList)
            {
                int item = writer.Length;
                varBind.GetObjectIdentifier().Encode(writer);
                varBind.GetData().Encode(writer);
                writer.Wrap(0x30, item);
            }
            writer.Wrap(0x30, list);
            writer.Wrap((byte)pduType, start);
        }

        internal void Decode(BerReader reader)
        {
            byte tag;
            BerReader pdu = reader.ReadConstructed(out tag);
            // The constructed tag itself becomes the PDU type, so a tag outside PduType is kept as
            // it is, not rejected.
            pduType = (PduType)tag;
            requestId = (int)pdu.ReadInteger();
            errorStatus = (int)pdu.ReadInteger();
            errorIndex = (int)pdu.ReadInteger();
            BerReader list = pdu.ReadSequence(0x30);
            // Clearing first means decoding into a reused PDU replaces its varbinds instead of
            // appending to them.
            varBindList.Clear();
            while (!list.AtEnd)
            {
                BerReader item = list.ReadSequence(0x30);
                var oid = item.ReadValue() as ObjectIdentifier;
                // A varbind whose first value is not an OID stops decoding with a FormatException;
                // varbinds already read stay in the list.
                if (oid == null)
                    throw new FormatException("A varbind does not start with an OID");
                varBindList.Add(new NamedValue(oid, item.ReadValue()));
            }
        }

        public IEnumerator<NamedValue> GetEnumerator()
        {
            return varBindList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class VarBindList : List<NamedValue>
    {
        /// <summary>
        /// Adds a varbind for the OID with a Null value, as a request carries it.
        /// </summary>
        public void Add(string oid)
        {
            // Tag 0x05 is the BER NULL type, the value a request sends for each OID.
            Add(new NamedValue(new ObjectIdentifier(oid), new NullValue(0x05)));
        }

        public int GetCount()
        {
            return Count;
        }

        public NamedValue GetItem(int index)
        {
            return this[index];
        }
    }

    /// <summary>
    /// A varbind: an OID and its value.
    /// </summary>
    public class NamedValue
    {
        private readonly ObjectIdentifier objectIdentifier;
        private readonly SerializedValue data;

        public NamedValue(ObjectIdentifier objectIdentifier, SerializedValue data)
        {
            this.objectIdentifier = objectIdentifier;
            this.data = data;
        }

        public ObjectIdentifier GetObjectIdentifier()
        {
            return objectIdentifier;
        }

        public SerializedValue GetData()
        {
            return data;
        }
    }
}
