// Part of the stand-in for Mono.Android's Android.Media: there is no media framework here, so
// MediaPlayer and AudioRecord read the headers of WAV and Standard MIDI files themselves to learn a
// file's format and length.
using System;
using System.Buffers.Binary;
using System.IO;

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

        /// <summary>
        /// The app writes one track at the default tempo (120 bpm, half a second a quarter note), so
        /// the length is the tick at which the first track ends.
        /// </summary>
        static double MidiSeconds(BinaryReader reader)
        {
            var stream = reader.BaseStream;
            WavFile.Tag(reader);
            var headerLength = BinaryPrimitives.ReverseEndianness(reader.ReadInt32());
            reader.ReadInt32();
            var division = BinaryPrimitives.ReverseEndianness(reader.ReadUInt16());
            if (division == 0)
                throw new InvalidDataException("the MIDI header gives no time division");
            stream.Seek(headerLength - 6, SeekOrigin.Current);

            WavFile.Tag(reader);
            var trackEnd = BinaryPrimitives.ReverseEndianness(reader.ReadInt32()) + stream.Position;
            long tick = 0;
            var status = 0;
            while (stream.Position < trackEnd)
            {
                tick += VarLength(reader);
                int b = reader.ReadByte();
                if (b == 0xFF)
                {
                    var type = reader.ReadByte();
                    reader.ReadBytes(VarLength(reader));
                    if (type == 0x2F)
                        break;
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
            return tick * 0.5 / division;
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
