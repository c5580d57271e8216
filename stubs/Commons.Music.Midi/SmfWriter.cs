// Stand-in for managed-midi's SmfWriter: writes the music as a Standard MIDI File: an MThd chunk,
// then one MTrk chunk per track holding each message as a variable-length delta time and its event
// bytes, exactly as given.
using System;
using System.Buffers.Binary;
using System.IO;

namespace Commons.Music.Midi
{
    public class SmfWriter
    {
        readonly Stream _stream;

        public SmfWriter(Stream stream)
        {
            _stream = stream;
        }

        public void WriteMusic(MidiMusic music)
        {
            var header = new byte[6];
            BinaryPrimitives.WriteInt16BigEndian(header, music.Format);
            BinaryPrimitives.WriteInt16BigEndian(header.AsSpan(2), (short)music.Tracks.Count);
            BinaryPrimitives.WriteInt16BigEndian(header.AsSpan(4), music.DeltaTimeSpec);
            WriteChunk("MThd", header);
            foreach (var track in music.Tracks)
            {
                var body = new MemoryStream();
                foreach (var message in track.Messages)
                {
                    WriteVariableLength(body, message.DeltaTime);
                    WriteEvent(body, message.Event);
                }
                WriteChunk("MTrk", body.ToArray());
            }
            _stream.Flush();
        }

        /// <summary>
        /// Meta events are FF, type, length, data; program and channel pressure events take one
        /// argument byte, every other event two.
        /// </summary>
        static void WriteEvent(Stream s, MidiEvent e)
        {
            s.WriteByte(e.StatusByte);
            if (e.StatusByte == MidiEvent.Meta)
            {
                var data = e.Data ?? new byte[0];
                s.WriteByte(e.Msb);
                WriteVariableLength(s, data.Length);
                s.Write(data, 0, data.Length);
                return;
            }
            s.WriteByte(e.Msb);
            var kind = e.StatusByte & 0xF0;
            if (kind != MidiEvent.Program && kind != 0xD0)
            {
                s.WriteByte(e.Lsb);
            }
        }

        /// <summary>
        /// Seven bits a byte, most significant first, the high bit set on all but the last.
        /// </summary>
        static void WriteVariableLength(Stream s, int value)
        {
            var bytes = new byte[5];
            var n = bytes.Length;
            bytes[--n] = (byte)(value & 0x7F);
            while ((value >>= 7) > 0)
            {
                bytes[--n] = (byte)((value & 0x7F) | 0x80);
            }
            s.Write(bytes, n, bytes.Length - n);
        }

        void WriteChunk(string id, byte[] body)
        {
            foreach (var c in id)
            {
                _stream.WriteByte((byte)c);
            }
            var length = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(length, body.Length);
            _stream.Write(length, 0, length.Length);
            _stream.Write(body, 0, body.Length);
        }
    }
}
