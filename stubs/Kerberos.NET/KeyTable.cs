// Stand-in for Kerberos.NET's KeyTable (the Kerberos.NET package is not served here). It reads a
// keytab file as MIT Kerberos documents the format ("Keytab file format"): the byte 5, a version
// byte (1: the writer's native byte order, 2: big-endian), then signed 32-bit record lengths, each
// followed by a key entry (positive length) or a zero-filled hole (negative length); 0 ends the file.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Kerberos.NET.Crypto
{
    /// <summary>
    /// The key entries of a keytab file.
    /// </summary>
    public sealed class KeyTable
    {
        public KeyTable(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var data = buffer.ToArray();

            if (data.Length < 2 || data[0] != 5 || (data[1] != 1 && data[1] != 2))
            {
                throw new InvalidDataException("The file is not a keytab file.");
            }

            var version1 = data[1] == 1;
            var file = new Reader(data, 2, data.Length, bigEndian: !version1 || !BitConverter.IsLittleEndian);
            var entries = new List<KeyTableEntry>();

            while (file.Remaining >= 4)
            {
                var length = file.ReadInt32();

                if (length == 0)
                {
                    break;
                }

                if (length < 0)
                {
                    file.Skip(Math.Min(file.Remaining, -(long)length));
                    continue;
                }

                entries.Add(ReadEntry(file.Record(length), version1));
            }

            Entries = entries;
        }

        public IReadOnlyCollection<KeyTableEntry> Entries { get; }

        private static KeyTableEntry ReadEntry(Reader record, bool version1)
        {
            // The component count includes the realm in version 1.
            int count = record.ReadUInt16() - (version1 ? 1 : 0);
            var realm = record.ReadString();
            var components = Enumerable.Range(0, Math.Max(count, 0)).Select(_ => record.ReadString()).ToArray();
            // Name type (not in version 1), timestamp, 8-bit key version and encryption type.
            record.Skip((version1 ? 0 : 4) + 4 + 1 + 2);
            // The key itself; a 32-bit key version may follow, which nothing here needs.
            record.Skip(record.ReadUInt16());

            return new KeyTableEntry(new PrincipalName(realm, components));
        }

        /// <summary>
        /// Reads the integers and counted strings of a keytab, failing on any read past its bounds.
        /// </summary>
        private sealed class Reader
        {
            private readonly byte[] _data;
            private readonly int _end;
            private readonly bool _bigEndian;
            private int _position;

            public Reader(byte[] data, int position, int end, bool bigEndian)
            {
                _data = data;
                _position = position;
                _end = end;
                _bigEndian = bigEndian;
            }

            public long Remaining => _end - _position;

            // A reader over the next record alone; Take moves past it first, so _position is its end.
            public Reader Record(int length) => new Reader(_data, Take(length), _position, _bigEndian);

            public void Skip(long count) => Take(checked((int)count));

            public int ReadInt32()
            {
                var bytes = _data.AsSpan(Take(4), 4);
                return _bigEndian ? BinaryPrimitives.ReadInt32BigEndian(bytes) : BinaryPrimitives.ReadInt32LittleEndian(bytes);
            }

            public int ReadUInt16()
            {
                var bytes = _data.AsSpan(Take(2), 2);
                return _bigEndian ? BinaryPrimitives.ReadUInt16BigEndian(bytes) : BinaryPrimitives.ReadUInt16LittleEndian(bytes);
            }

            public string ReadString()
            {
                var length = ReadUInt16();
                return Encoding.UTF8.GetString(_data, Take(length), length);
            }

            private int Take(int count)
            {
                if (count > Remaining)
                {
                    throw new InvalidDataException("The keytab file is truncated or damaged.");
                }

                var start = _position;
                _position += count;
                return start;
            }
        }
    }

    /// <summary>
    /// One key of a keytab file; only its principal is read by the callers.
    /// </summary>
    public sealed class KeyTableEntry
    {
        internal KeyTableEntry(PrincipalName principal)
        {
            Principal = principal;
        }

        public PrincipalName Principal { get; }
    }

    /// <summary>
    /// A Kerberos principal: its name components and realm.
    /// </summary>
    public sealed class PrincipalName
    {
        internal PrincipalName(string realm, string[] components)
        {
            Realm = realm;
            Components = components;
        }

        internal string Realm { get; }

        internal string[] Components { get; }

        /// <summary>
        /// The principal's usual text form, for example "HTTP/host.example.com@EXAMPLE.COM".
        /// </summary>
        public string FullyQualifiedName => string.Join("/", Components) + "@" + Realm;
    }
}
