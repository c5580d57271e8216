// Part of the stand-in for Mono.Android's Android.Media: there is no media framework here, so
// MediaPlayer and AudioRecord read the headers of WAV and Standard MIDI files themselves to learn a
// file's format and length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Media
{
    /// <summary>The format and the place of the samples of a RIFF WAVE file.</summary>
    class WavFile
    {
        public int ByteRate { get; private set; }
        public long DataLength { get; private set; }

        /// <summary>
        /// Reads the header and leaves the stream at the first sample. A data length that runs
        /// past the end of the file is cut to what the file holds.
        /// </summary>
        public static WavFile Read(System.IO.Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (Tag(reader) != "RIFF")
                throw new InvalidDataException("not a RIFF file");
            reader.ReadInt32();
            if (Tag(reader) != "WAVE")
                throw new InvalidDataException("not a WAVE file");
            var wav = new WavFile();
            while (true)
            {
                var id = Tag(reader);
                long size = reader.ReadUInt32();
                if (id == "fmt ")
                {
                    reader.ReadInt16();
                    reader.ReadInt16();
                    reader.ReadInt32();
                    wav.ByteRate = reader.ReadInt32();
                    stream.Seek(size - 12, SeekOrigin.Current);
                }
                else if (id == "data")
                {
                    if (wav.ByteRate <= 0)
                        throw new InvalidDataException("no format before the samples");
                    wav.DataLength = Math.Min(size, stream.Length - stream.Position);
                    return wav;
                }
                else
                {
                    stream.Seek(size + (size & 1), SeekOrigin.Current);
                }
            }
        }

        public static string Tag(BinaryReader reader)
        {
            var bytes = reader.ReadBytes(4);
            if (bytes.Length < 4)
                throw new EndOfStreamException();
            return System.Text.Encoding.ASCII.GetString(bytes);
        }
    }

    static class MediaFile
    {
        /// <summary>
        /// The playing time in seconds of a WAV or a Standard MIDI file; any other content, or a
        /// file cut short, throws.
        /// </summary>
        public static double Seconds(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var reader = new BinaryReader(stream);
                var tag = WavFile.Tag(reader);
                stream.Position = 0;
                if (tag == "RIFF")
                {
                    var wav = WavFile.Read(stream);
                    return (double)wav.DataLength / wav.ByteRate;
                }
                if (tag == "MThd")
                    return MidiSeconds(reader);
                throw new InvalidDataException("neither a WAV nor a MIDI file");
            }
        }

        static double MidiSeconds(BinaryReader reader)
        {
            var stream = reader.BaseStream;
            WavFile.Tag(reader);
            var headerLength = BigEndian(reader, 4);
            BigEndian(reader, 2);
            var tracks = BigEndian(reader, 2);
            var division = BigEndian(reader, 2);
            if (division == 0)
                throw new InvalidDataException("the MIDI header gives no time division");
            stream.Seek(headerLength - 6, SeekOrigin.Current);

            // Tempo changes (tick, microseconds per quarter note) from every track, and the tick
            // at which the last track ends.
            var tempos = new List<KeyValuePair<long, int>>();
            long endTick = 0;
            for (var t = 0; t < tracks; t++)
            {
                var id = WavFile.Tag(reader);
                var length = BigEndian(reader, 4);
                var trackEnd = stream.Position + length;
                if (id != "MTrk")
                {
                    stream.Seek(length, SeekOrigin.Current);
                    t--;
                    continue;
                }
                long tick = 0;
                var status = 0;
                while (stream.Position < trackEnd)
                {
                    tick += VarLength(reader);
                    int b = reader.ReadByte();
                    if (b == 0xFF)
                    {
                        var type = reader.ReadByte();
                        var data = reader.ReadBytes(VarLength(reader));
                        if (type == 0x51 && data.Length == 3)
                            tempos.Add(new KeyValuePair<long, int>(tick, data[0] << 16 | data[1] << 8 | data[2]));
                        if (type == 0x2F)
                            break;
                    }
                    else if (b == 0xF0 || b == 0xF7)
                    {
                        stream.Seek(VarLength(reader), SeekOrigin.Current);
                    }
                    else
                    {
                        // A byte below 0x80 is the first data byte under the running status.
                        if (b >= 0x80)
                        {
                            status = b;
                            reader.ReadByte();
                        }
                        if ((status & 0xF0) != 0xC0 && (status & 0xF0) != 0xD0)
                            reader.ReadByte();
                    }
                }
                stream.Position = trackEnd;
                endTick = Math.Max(endTick, tick);
            }

            if ((division & 0x8000) != 0)
                return endTick / (double)(-(sbyte)(division >> 8) * (division & 0xFF));

            double seconds = 0;
            long lastTick = 0;
            var tempo = 500000;
            foreach (var change in tempos.Where(c => c.Key < endTick).OrderBy(c => c.Key))
            {
                seconds += (change.Key - lastTick) * (double)tempo / division / 1e6;
                lastTick = change.Key;
                tempo = change.Value;
            }
            return seconds + (endTick - lastTick) * (double)tempo / division / 1e6;
        }

        static int BigEndian(BinaryReader reader, int bytes)
        {
            var value = 0;
            for (var i = 0; i < bytes; i++)
                value = value << 8 | reader.ReadByte();
            return value;
        }

        static int VarLength(BinaryReader reader)
        {
            var value = 0;
            int b;
            do
            {
                b = reader.ReadByte();
                value = value << 7 | (b & 0x7F);
            }
            while ((b & 0x80) != 0);
            return value;
        }
    }
}
