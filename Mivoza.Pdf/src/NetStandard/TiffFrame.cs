/*
 * Converts one TIFF image directory, held as TiffDirectoryEntry values in Entries, into a PDF
 * image stream with an optional soft mask. The Read methods load bits per sample, min sample
 * values, the palette and strip bytes from writer.BaseStream into fields. They must run before
 * ReadImageObject, which reads bitsPerSample, minSampleValue, colorChannels and stripsData.
 * ReadImageObject stores the photometric, compression and predictor values in fields, then calls
 * UpdateDecodeParams to build the dictionary and, when useTable is false, the data. When useTable
 * is true the data is produced at save time by the DecodeImageStrips and DecodeImageSMaskStrips
 * callbacks, which re-read strips from the source stream using those stored fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Keeps all per-frame state in fields, so an instance serves a single frame; the Read methods,
    /// ReadImageObject and the save-time callbacks communicate only through these fields.
    /// </summary>
    class TiffFrame
    {
        /// <summary>
        /// Set by the constructor. True selects PdfDeferredStream objects whose data is written at
        /// save time; false builds the compressed data in memory while the image object is created.
        /// </summary>
        private bool useTable;

        /// <summary>
        /// Set by ReadImageObject from the urlHandle entry. The save-time callback reads it to pick
        /// the bytes per pixel and the CcittEncoder flag, so it must be set before the deferred
        /// stream is saved.
        /// </summary>
        ConfigSerializer photometricType;

        /// <summary>
        /// Set by ReadImageObject, defaulting to variableToken when the captionHandle entry is
        /// absent; both save-time callbacks switch on it.
        /// </summary>
        TiffCompression compressionType;
        /// <summary>
        /// Defaults to 1 unless the timerSet entry gives another value; only 2 makes the code undo
        /// horizontal differences.
        /// </summary>
        int predictor;

        /// <summary>
        /// Every offset in the entries points into this reader's BaseStream; all seeks, reads and
        /// IsWithinStream bounds checks use it.
        /// </summary>
        TiffByteOrderReader writer;
        /// <summary>
        /// Keyed by ActivityAttribute. A missing key makes a property return its default and makes
        /// the Read methods that need it skip their work, while ReadImageObject throws without the
        /// urlHandle entry.
        /// </summary>
        Dictionary<ActivityAttribute, TiffDirectoryEntry> Entries = new Dictionary<ActivityAttribute, TiffDirectoryEntry>();
        /// <summary>
        /// Parallel to stripByteCounts index by index. ReadStripInformation sets it to null when
        /// any check fails, and every strip reader tests for that null before seeking.
        /// </summary>
        uint[] stripOffsets;
        uint[] stripByteCounts;

        /// <summary>
        /// Raw strip bytes in strip order, filled by ReadImageStrips and consumed by
        /// UpdateDecodeParams when useTable is false.
        /// </summary>
        List<byte[]> stripsData = new List<byte[]>();
        /// <summary>
        /// One byte block per offset and length pair, filled by ReadMinMaxSampleValueTags and
        /// exposed through TempData.
        /// </summary>
        List<byte[]> tempData = new List<byte[]>();
        /// <summary>
        /// Palette as interleaved R, G, B bytes, three per colour, filled by ReadColorMap. When it
        /// is set and the photometric value is propStoreMap, it becomes the lookup of an Indexed
        /// colour space.
        /// </summary>
        byte[] colorChannels;
        /// <summary>
        /// One value per sample. Element 0 becomes BitsPerComponent, and the array length becomes
        /// the Colors count for the LZW predictor and the bytes per pixel when splitting.
        /// </summary>
        uint[] bitsPerSample;
        /// <summary>
        /// Non-null means each pixel carries a fourth byte that is split off as alpha, both in the
        /// in-memory path and in the save-time callbacks.
        /// </summary>
        uint[] minSampleValue;
        /// <summary>
        /// Reset to false when an alpha stream is created and set by the splitting
        /// DecodeImageStrips on any alpha byte below 255. When it stays false, the alpha stream is
        /// emptied and no SMask is attached in the in-memory path.
        /// </summary>
        bool alphaHasTransparency;

        /// <summary>
        /// w supplies the stream all offsets point into; r becomes useTable and fixes the output
        /// mode for the life of the frame.
        /// </summary>
        internal TiffFrame(TiffByteOrderReader w, bool r)
        {
            writer = w;
            useTable = r;
        }

        /// <summary>
        /// Returns the dictionary itself rather than a copy, so entries added through it are what
        /// every property and Read method looks up.
        /// </summary>
        internal Dictionary<ActivityAttribute, TiffDirectoryEntry> Tags
        {
            get
            {
                return Entries;
            }
        }

        internal List<byte[]> StripsData
        {
            get
            {
                return stripsData;
            }
        }

        internal List<byte[]> TempData
        {
            get
            {
                return tempData;
            }
        }

        internal byte[] ColorChannels
        {
            get
            {
                return colorChannels;
            }
            set
            {
                colorChannels = value;
            }
        }

        internal uint[] BitsPerSample
        {
            get
            {
                return bitsPerSample;
            }
            set
            {
                bitsPerSample = value;
            }
        }

        internal uint[] MinSampleValue
        {
            get
            {
                return minSampleValue;
            }
            set
            {
                minSampleValue = value;
            }
        }

        /// <summary>
        /// Value of the userDataLength entry, or -1 when it is missing; UpdateDecodeParams writes
        /// this value as Width without checking it.
        /// </summary>
        internal int ImageWidth
        {
            get
            {
                int iw = -1;
                if (Entries.ContainsKey(ActivityAttribute.userDataLength))
                {
                    iw = (int)Entries[ActivityAttribute.userDataLength].JoinProcess;
                }

                return iw;
            }
        }

        /// <summary>
        /// Same pattern as ImageWidth using the propStoreMap entry; the result is written as
        /// Height.
        /// </summary>
        internal int ImageLength
        {
            get
            {
                int l = -1;
                if (Entries.ContainsKey(ActivityAttribute.propStoreMap))
                {
                    l = (int)Entries[ActivityAttribute.propStoreMap].JoinProcess;
                }

                return l;
            }
        }

        /// <summary>
        /// Returns 0 when the reasonHeader entry is missing. The value passes through an int cast,
        /// so only a whole number comes back; YResolution below follows the same rule with the
        /// generator entry.
        /// </summary>
        internal double XResolution
        {
            get
            {
                double xr = 0;
                if (Entries.ContainsKey(ActivityAttribute.reasonHeader))
                {
                    xr = (int)Entries[ActivityAttribute.reasonHeader].NavigateMemory;
                }

                return xr;
            }
        }

        internal double YResolution
        {
            get
            {
                double yr = 0;
                if (Entries.ContainsKey(ActivityAttribute.generator))
                {
                    yr = (int)Entries[ActivityAttribute.generator].NavigateMemory;
                }

                return yr;
            }
        }


        /// <summary>
        /// Returns -1 when the propStoreInitialized entry is missing.
        /// </summary>
        internal int Compression
        {
            get
            {
                int comp = -1;
                if (Entries.ContainsKey(ActivityAttribute.propStoreInitialized))
                {
                    comp = (int)Entries[ActivityAttribute.propStoreInitialized].JoinProcess;
                }

                return comp;
            }
        }

        internal int PhotometricInterpretation
        {
            get
            {
                int pi = -1;
                if (Entries.ContainsKey(ActivityAttribute.dataInstance))
                {
                    pi = (int)Entries[ActivityAttribute.dataInstance].JoinProcess;
                }

                return pi;
            }
        }

        /// <summary>
        /// Chooses between two reads. When both the lockEnabled and nodeCollection entries exist,
        /// it calls ReadMinMaxSampleValueTags and returns, so stripsData is not filled in that
        /// case; otherwise it reads strips only when both the generatorLength and nextVersion
        /// entries exist.
        /// </summary>
        internal void ReadSampleInformation()
        {
            if (Entries.ContainsKey(ActivityAttribute.lockEnabled))
            {
                if (Entries.ContainsKey(ActivityAttribute.nodeCollection))
                {
                    ReadMinMaxSampleValueTags();
                    return;
                }
            }

            if (Entries.ContainsKey(ActivityAttribute.generatorLength))
            {
                if (Entries.ContainsKey(ActivityAttribute.nextVersion))
                {
                    ReadImageStrips();
                }
            }
        }

        /// <summary>
        /// Reads the lockEnabled entry as a list of offsets and the nodeCollection entry as a list
        /// of byte counts, then copies each addressed block into tempData. Any failed check returns
        /// early, keeping the blocks already added.
        /// </summary>
        internal void ReadMinMaxSampleValueTags()
        {
            if (Entries.ContainsKey(ActivityAttribute.lockEnabled))
            {
                if (Entries.ContainsKey(ActivityAttribute.nodeCollection))
                {
                    TiffDirectoryEntry specMax = Entries[ActivityAttribute.lockEnabled];
                    // A count of 1 means JoinProcess holds the value itself, so only multi-element
                    // entries need their value array checked against the stream. The check assumes
                    // two bytes per element; for example, 4 elements at offset 100 need a stream
                    // length of at least 108.
                    if (specMax.InsertGroup != 1 && !IsWithinStream(specMax.JoinProcess, 2L * specMax.InsertGroup))
                    {
                        return;
                    }
                    uint[] positionsMax = new uint[specMax.InsertGroup];

                    // A single value comes inline. Otherwise the code seeks to JoinProcess and
                    // reads each element, as ReadLong when SaveToolbar equals
                    // Control.userDataLength and as ReadShort otherwise.
                    if (positionsMax.Length == 1)
                    {
                        positionsMax[0] = specMax.JoinProcess;
                    }
                    else
                    {
                        long r = writer.BaseStream.Seek(specMax.JoinProcess, SeekOrigin.Begin);
                        for (int i = 0; i < positionsMax.Length; i++)
                        {
                            if (specMax.SaveToolbar == Control.userDataLength)
                            {
                                positionsMax[i] = writer.ReadLong();
                            }
                            else
                            {
                                positionsMax[i] = writer.ReadShort();
                            }
                        }
                    }

                    // The byte-count entry is checked and read with the same inline-or-seek rule
                    // as the offsets.
                    TiffDirectoryEntry specMin = Entries[ActivityAttribute.nodeCollection];
                    if (specMin.InsertGroup != 1 && !IsWithinStream(specMin.JoinProcess, 2L * specMin.InsertGroup))
                    {
                        return;
                    }
                    uint[] positionsMin = new uint[specMin.InsertGroup];

                    if (positionsMin.Length == 1)
                    {
                        positionsMin[0] = specMin.JoinProcess;
                    }
                    else
                    {
                        long r = writer.BaseStream.Seek(specMin.JoinProcess, SeekOrigin.Begin);
                        for (int i = 0; i < positionsMin.Length; i++)
                        {
                            if (specMin.SaveToolbar == Control.userDataLength)
                            {
                                positionsMin[i] = writer.ReadLong();
                            }
                            else
                            {
                                positionsMin[i] = writer.ReadShort();
                            }
                        }
                    }


                    // Offsets and lengths pair up by index, so differing counts stop the read with
                    // nothing added.
                    if (positionsMin.Length != positionsMax.Length)
                    {
                        return;
                    }

                    for (int i = 0; i < positionsMax.Length; i++)
                    {
                        // Each block must lie inside the stream. For example, with a 1000-byte
                        // stream, offset 900 and length 200 fail because 200 exceeds 1000 - 900.
                        if (!IsWithinStream(positionsMax[i], positionsMin[i]))
                        {
                            return;
                        }
                        byte[] temp = new byte[positionsMin[i]];
                        writer.BaseStream.Seek(positionsMax[i], SeekOrigin.Begin);
                        // A short read stops the loop; the partly filled temp buffer is dropped,
                        // not added.
                        if (writer.BaseStream.Read(temp, 0, temp.Length) != temp.Length)
                        {
                            return;
                        }

                        tempData.Add(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Fills stripOffsets and stripByteCounts from the generatorLength and nextVersion entries,
        /// using the same inline-or-seek rule as ReadMinMaxSampleValueTags. On any failed check
        /// stripOffsets is left null, the signal every caller tests.
        /// </summary>
        void ReadStripInformation()
        {
            if (Entries.ContainsKey(ActivityAttribute.generatorLength))
            {
                if (Entries.ContainsKey(ActivityAttribute.nextVersion))
                {
                    TiffDirectoryEntry specOffsets = Entries[ActivityAttribute.generatorLength];
                    // A null stripOffsets marks the strip table unusable, and callers skip reading
                    // strips.
                    if (specOffsets.InsertGroup != 1 && !IsWithinStream(specOffsets.JoinProcess, 2L * specOffsets.InsertGroup))
                    {
                        stripOffsets = null;
                        return;
                    }
                    stripOffsets = new uint[specOffsets.InsertGroup];

                    if (stripOffsets.Length == 1)
                    {
                        stripOffsets[0] = specOffsets.JoinProcess;
                    }
                    else
                    {
                        // For multi-element entries, the values are read in sequence from
                        // JoinProcess; the element size follows the SaveToolbar test below.
                        long re = writer.BaseStream.Seek(specOffsets.JoinProcess, SeekOrigin.Begin);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            if (specOffsets.SaveToolbar == Control.userDataLength)
                            {
                                stripOffsets[i] = writer.ReadLong();
                            }
                            else
                            {
                                stripOffsets[i] = writer.ReadShort();
                            }
                        }
                    }

                    // The byte counts are checked and read the same way as the offsets.
                    TiffDirectoryEntry specCounts = Entries[ActivityAttribute.nextVersion];
                    if (specCounts.InsertGroup != 1 && !IsWithinStream(specCounts.JoinProcess, 2L * specCounts.InsertGroup))
                    {
                        stripOffsets = null;
                        return;
                    }
                    stripByteCounts = new uint[specCounts.InsertGroup];

                    if (stripByteCounts.Length == 1)
                    {
                        stripByteCounts[0] = specCounts.JoinProcess;
                    }
                    else
                    {
                        long reb = writer.BaseStream.Seek(specCounts.JoinProcess, SeekOrigin.Begin);
                        for (int i = 0; i < stripByteCounts.Length; i++)
                        {
                            if (specCounts.SaveToolbar == Control.userDataLength)
                            {
                                stripByteCounts[i] = writer.ReadLong();
                            }
                            else
                            {
                                stripByteCounts[i] = writer.ReadShort();
                            }
                        }
                    }

                    // A count array of a different length would break index pairing in every strip
                    // loop, so the mismatch nulls stripOffsets.
                    if (stripByteCounts.Length != stripOffsets.Length)
                    {
                        stripOffsets = null;
                    }
                }
            }
        }

        /// <summary>
        /// Loads strip bytes into stripsData in offset order. It stops at the first strip that is
        /// out of range or short and keeps the strips already added, so stripsData can hold fewer
        /// strips than stripOffsets lists.
        /// </summary>
        void ReadImageStrips()
        {

            ReadStripInformation();

            if (stripOffsets != null)
            {
                for (int i = 0; i < stripOffsets.Length; i++)
                {
                    // The offset and count at the same index describe one strip, and both must
                    // fall inside the stream before any bytes are allocated.
                    if (!IsWithinStream(stripOffsets[i], stripByteCounts[i]))
                    {
                        return;
                    }
                    byte[] stripBytes = new byte[stripByteCounts[i]];
                    long re = writer.BaseStream.Seek(stripOffsets[i], SeekOrigin.Begin);
                    if (writer.BaseStream.Read(stripBytes, 0, stripBytes.Length) != stripBytes.Length)
                    {
                        return;
                    }

                    stripsData.Add(stripBytes);
                }
            }
        }

        /// <summary>
        /// Compares length against Length minus offset instead of adding offset and length, so a
        /// large offset cannot overflow the sum; negative offsets and lengths return false.
        /// </summary>
        private bool IsWithinStream(long offset, long length)
        {
            return offset >= 0 && length >= 0 && length <= writer.BaseStream.Length - offset;
        }

        /// <summary>
        /// Builds colorChannels from the childUri entry, whose values are stored as three planes:
        /// all red values, then all green, then all blue, two bytes each. The loops interleave them
        /// so colour i sits at 3*i, 3*i+1 and 3*i+2; for example, 768 values give 256 colours.
        /// </summary>
        internal void ReadColorMap()
        {
            if (Entries.ContainsKey(ActivityAttribute.childUri))
            {
                TiffDirectoryEntry map = Entries[ActivityAttribute.childUri];
                // Sized to the entry count, which is three times the colour count, so every slot
                // is filled only when the count is a multiple of 3.
                colorChannels = new byte[map.InsertGroup];

                int colors = (int)map.InsertGroup / 3;
                long re = writer.BaseStream.Seek(map.JoinProcess, SeekOrigin.Begin);
                byte[] temp = new byte[2];
                for (int i = 0; i < colors; i++)
                {
                    // Each value is assembled high byte first, independent of the reader's byte
                    // order.
                    writer.BaseStream.Read(temp, 0, temp.Length);
                    int hx = 256 * temp[0] + temp[1];
                    // Values above 255 are scaled from 0..65535 to 0..255 with rounding. For
                    // example, 65535 gives 255, and 32768 gives 128 (127.5019 plus 0.5, truncated
                    // by the cast). Values of 255 or less are kept as they are, so 200 stays 200.
                    colorChannels[3 * i] = hx > 255 ? (byte)((255 * hx) / 65535.0 + 0.5) : (byte)hx;
                }

                for (int i = 0; i < colors; i++)
                {
                    int red = writer.BaseStream.Read(temp, 0, temp.Length);
                    int hx = 256 * temp[0] + temp[1];
                    colorChannels[3 * i + 1] = hx > 255 ? (byte)((255 * hx) / 65535.0 + 0.5) : (byte)hx;
                }

                for (int i = 0; i < colors; i++)
                {
                    writer.BaseStream.Read(temp, 0, temp.Length);
                    int hx = 256 * temp[0] + temp[1];
                    colorChannels[3 * i + 2] = hx > 255 ? (byte)((255 * hx) / 65535.0 + 0.5) : (byte)hx;
                }
            }
        }

        /// <summary>
        /// Single-element entries hold the value in JoinProcess. Otherwise each element is read at
        /// the entry's offset, as ReadShort when SaveToolbar equals Control.rootSession and
        /// ReadLong otherwise.
        /// </summary>
        internal void ReadBitsPerSample()
        {
            if (Entries.ContainsKey(ActivityAttribute.generatorAvailable))
            {
                TiffDirectoryEntry specBps = Entries[ActivityAttribute.generatorAvailable];
                if (specBps.InsertGroup == 1)
                {
                    bitsPerSample = new uint[1];
                    bitsPerSample[0] = specBps.JoinProcess;
                }
                else
                {
                    long re = writer.BaseStream.Seek(specBps.JoinProcess, SeekOrigin.Begin);
                    bitsPerSample = new uint[specBps.InsertGroup];
                    for (int i = 0; i < specBps.InsertGroup; i++)
                    {
                        if (specBps.SaveToolbar == Control.rootSession)
                        {
                            bitsPerSample[i] = writer.ReadShort();
                        }
                        else
                        {
                            bitsPerSample[i] = writer.ReadLong();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same reading rule as ReadBitsPerSample, applied to the timerHandle entry. A non-null
        /// result turns on alpha splitting in every later step.
        /// </summary>
        internal void ReadMinSampleVals()
        {
            if (Entries.ContainsKey(ActivityAttribute.timerHandle))
            {
                TiffDirectoryEntry specBps = Entries[ActivityAttribute.timerHandle];
                if (specBps.InsertGroup == 1)
                {
                    minSampleValue = new uint[1];
                    minSampleValue[0] = specBps.JoinProcess;
                }
                else
                {
                    long re = writer.BaseStream.Seek(specBps.JoinProcess, SeekOrigin.Begin);
                    minSampleValue = new uint[specBps.InsertGroup];
                    for (int i = 0; i < specBps.InsertGroup; i++)
                    {
                        if (specBps.SaveToolbar == Control.rootSession)
                        {
                            minSampleValue[i] = writer.ReadShort();
                        }
                        else
                        {
                            minSampleValue[i] = writer.ReadLong();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the image stream for the frame. The photometric entry is required, while
        /// compression and predictor fall back to variableToken and 1. IsSMaskStream reaches the
        /// deferred stream only when minSampleValue is null.
        /// </summary>
        internal PdfCosStream ReadImageObject(bool IsSMaskStream)
        {
            TiffDirectoryEntry hd = null;
            photometricType = ConfigSerializer.variableToken;
            // Without the urlHandle entry the colour space cannot be chosen, so the method throws
            // TiffDecodeException.
            if (!Entries.ContainsKey(ActivityAttribute.urlHandle))
            {
                throw new TiffDecodeException("Invalid TIFF frame, unknown colorspace.");
            }
            else
            {
                hd = Entries[ActivityAttribute.urlHandle];
            }
            photometricType = (ConfigSerializer)hd.JoinProcess;

            compressionType = TiffCompression.variableToken;
            TiffDirectoryEntry compEntry;
            if (Entries.ContainsKey(ActivityAttribute.captionHandle))
            {
                compEntry = Entries[ActivityAttribute.captionHandle];
                compressionType = (TiffCompression)compEntry.JoinProcess;
            }

            predictor = 1;
            TiffDirectoryEntry predEntry;
            if (Entries.ContainsKey(ActivityAttribute.timerSet))
            {
                predEntry = Entries[ActivityAttribute.timerSet];
                predictor = (int)predEntry.JoinProcess;
            }

            // Called before the colour-space switch because it creates the stream object that
            // receives ColorSpace. The fields set above are also what the deferred callbacks read
            // later.
            PdfCosStream imgobj = UpdateDecodeParams(compressionType, predictor, photometricType, IsSMaskStream);

            // Photometric values not listed leave ColorSpace unset.
            switch (photometricType)
            {
                case ConfigSerializer.variableToken:
                    {
                        imgobj[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    }
                    break;
                case ConfigSerializer.rootSession:
                    {
                        imgobj[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    }
                    break;
                case ConfigSerializer.userDataLength:
                    {
                        imgobj[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                    }
                    break;
                // With a palette, the colour space becomes [/Indexed /DeviceRGB hival lookup],
                // where the lookup is the Flate-compressed palette and hival is the colour count
                // minus one; 768 palette bytes give 255. Without a palette it falls back to
                // DeviceGray.
                case ConfigSerializer.propStoreMap:
                    {
                        if (colorChannels != null)
                        {
                            PdfCosStream baseStream = new PdfCosStream();
                            baseStream[PdfNames.Filter] = PdfNames.FlateDecode;
                            baseStream.InternalStream = PdfStreamFilters.Compress(new MemoryStream(colorChannels));
                            PdfCosArray indexedColorSpaceArr = new PdfCosArray();
                            indexedColorSpaceArr.Add(PdfNames.Indexed);
                            indexedColorSpaceArr.Add(PdfNames.DeviceRGB);
                            indexedColorSpaceArr.Add(new PdfCosNumber((colorChannels.Length / 3) - 1));
                            indexedColorSpaceArr.Add(baseStream);
                            imgobj[PdfNames.ColorSpace] = indexedColorSpaceArr;
                        }
                        else
                        {
                            imgobj[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                        }
                    }
                    break;
                case ConfigSerializer.captionHandle:
                    {
                        imgobj[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
                    }
                    break;
            }

            return imgobj;
        }

        /// <summary>
        /// Creates the image dictionary and sets Subtype, Width, Height and BitsPerComponent. It
        /// then sets Filter, DecodeParms and, in the in-memory mode, the data for each compression,
        /// and attaches an SMask when alpha is present. In deferred mode it fills only the
        /// dictionary and hooks DecodeImageStrips for the data.
        /// </summary>
        PdfCosStream UpdateDecodeParams(TiffCompression compression, int predictorValue, ConfigSerializer photometric, bool isSMask)
        {

            PdfCosStream imgobj;

            if (!useTable)
            {

                imgobj = new PdfCosStream();
            }
            else
            {
                // The deferred stream receives writer.BaseStream, so the callback can seek the
                // strip offsets at save time.
                PdfDeferredStream lazyStream = new PdfDeferredStream(writer.BaseStream, minSampleValue != null ? false : isSMask);
                lazyStream.activeHandler += new ConfigStack(DecodeImageStrips);
                imgobj = lazyStream;
            }
            imgobj[PdfNames.Subtype] = PdfNames.Image;
            imgobj[PdfNames.Width] = new PdfCosNumber(ImageWidth);
            imgobj[PdfNames.Height] = new PdfCosNumber(ImageLength);

            // BitsPerComponent comes from the first sample. The userDataLength and propStoreMap
            // compressions fall back to 1 when no sample size is known, and any other compression
            // throws.
            if (bitsPerSample != null)
            {
                imgobj[PdfNames.BitsPerComponent] = new PdfCosNumber(bitsPerSample[0]);
            }
            else if (compression == TiffCompression.userDataLength || compression == TiffCompression.propStoreMap)
            {
                imgobj[PdfNames.BitsPerComponent] = new PdfCosNumber(1);
            }
            else
            {
                throw new TiffDecodeException("BitsPerComponent cannot be determined for TIFF image.");
            }

            PdfBlockStream alphaStream = null;

            // Alpha bytes collect here only in the in-memory path, one byte per pixel appended by
            // DecodeImageStrips.
            if (minSampleValue != null)
            {
                alphaStream = new PdfBlockStream();
                alphaHasTransparency = false;
            }

            // Gathers the converted bytes of all strips so they can be compressed as one stream.
            PdfBlockStream decoder = new PdfBlockStream();

            switch (compression)
            {
                // Strips are stored uncompressed. They are concatenated, or split into colour and
                // alpha when minSampleValue is set, then Flate compressed as one stream.
                case TiffCompression.variableToken:
                    {
                        if (!useTable)
                        {
                            if (minSampleValue != null)
                            {
                                for (int i = 0; i < stripsData.Count; i++)
                                {
                                    this.DecodeImageStrips(new MemoryStream(stripsData[i]), photometric, alphaStream).WriteTo(decoder);
                                }
                            }
                            else
                            {
                                for (int i = 0; i < stripsData.Count; i++)
                                {
                                    decoder.Write(stripsData[i], 0, stripsData[i].Length);
                                }
                            }
                            decoder.Position = 0;
                            imgobj.InternalStream = PdfStreamFilters.Compress(decoder);
                        }
                        imgobj[PdfNames.Filter] = PdfNames.FlateDecode;
                    }
                    break;

                // Each strip is decompressed on its own, optionally split into colour and alpha,
                // and appended to decoder; the whole is then compressed again as a single Flate
                // stream.
                case TiffCompression.propStoreInstance:
                case TiffCompression.activeHandler:

                    {
                        if (!useTable)
                        {
                            int i = 0;
                            while (i < stripsData.Count)
                            {
                                PdfBlockStream sb = PdfStreamFilters.Decompress(new MemoryStream(stripsData[i]));
                                if (minSampleValue != null)
                                {
                                    sb = this.DecodeImageStrips(sb, photometric, alphaStream);
                                }
                                sb.WriteTo(decoder);
                                i++;
                            }
                            decoder.Position = 0;
                            imgobj.InternalStream = PdfStreamFilters.Compress(decoder);
                        }
                        imgobj[PdfNames.Filter] = PdfNames.FlateDecode;
                    }
                    break;

                // Filter starts as FlateDecode and is replaced only for 1-bit images below. In
                // deferred mode it stays FlateDecode, and the callback writes Flate data.
                case TiffCompression.generatorAvailable:
                    {
                        imgobj[PdfNames.Filter] = PdfNames.FlateDecode;

                        if (!useTable)
                        {
                            PdfCosDictionary parms2 = new PdfCosDictionary();
                            parms2[PdfNames.Colors] = new PdfCosNumber(bitsPerSample.Length);
                            parms2[PdfNames.BitsPerComponent] = new PdfCosNumber(bitsPerSample[0]);
                            parms2[PdfNames.Columns] = imgobj[PdfNames.Width];
                            // With Predictor 2 in these parameters, DecodePredictor undoes
                            // horizontal differences, taking Colors from the sample count and
                            // Columns from the width.
                            parms2[PdfNames.Predictor] = new PdfCosNumber(2);

                            LzwCodec p0_decoder = new LzwCodec((PdfCosDictionary)null);
                            int i = 0;
                            while (i < stripsData.Count)
                            {
                                // The LZW decoder is reinitialized for each strip, so each strip
                                // decodes independently of the one before.
                                p0_decoder.Initialize(null, false);
                                PdfBlockStream sb = p0_decoder.Decode(new MemoryStream(stripsData[i]));
                                if (predictorValue == 2)
                                {
                                    PdfBlockStream temp
                                        = new PdfBlockStream();
                                    PdfStreamFilters
                                        .DecodePredictor(sb, parms2, temp);
                                    sb = temp;
                                }
                                if (minSampleValue != null)
                                {

                                    sb = this.DecodeImageStrips(sb, photometric, alphaStream);
                                }

                                sb.WriteTo(decoder);

                                i++;
                            }

                            decoder.Position = 0;

                            // 1-bit data is re-encoded by CcittEncoder and labelled CCITTFaxDecode
                            // with K = -1 and BlackIs1 false; other depths are Flate compressed.
                            if (bitsPerSample[0] == 1)
                            {
                                CcittEncoder ccittEncoder = new CcittEncoder(ImageWidth, ImageLength, decoder, (photometric == ConfigSerializer.variableToken));
                                imgobj.InternalStream = ccittEncoder.Encode();

                                PdfCosDictionary parms = new PdfCosDictionary();
                                parms[PdfNames.Columns] = new PdfCosNumber(ImageWidth);
                                parms[PdfNames.K] = new PdfCosNumber(-1);
                                parms[PdfNames.BlackIs1] = new PdfCosBoolean(false);

                                imgobj[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
                                imgobj[PdfNames.DecodeParms] = parms;
                            }
                            else
                            {
                                imgobj.InternalStream = PdfStreamFilters.Compress(decoder);
                            }
                        }
                        break;
                    }
                // The three fax compressions share one path: the strips are decoded to raw rows
                // and re-encoded by CcittEncoder before the dictionary is set.
                case TiffCompression.rootSession:
                case TiffCompression.userDataLength:
                case TiffCompression.propStoreMap:
                    {
                        PdfCosDictionary parms = new PdfCosDictionary();
                        parms[PdfNames.Columns] = new PdfCosNumber(ImageWidth);
                        // K starts as 1 for rootSession, 0 for userDataLength and -1 for
                        // propStoreMap; this starting value reaches only CcittFaxDecoder below.
                        parms[PdfNames.K] = new PdfCosNumber(compression == TiffCompression.rootSession ? 1 : (compression == TiffCompression.userDataLength ? 0 : -1));
                        parms[PdfNames.BlackIs1] = new PdfCosBoolean(photometric == ConfigSerializer.variableToken);

                        if (!useTable)
                        {
                            // rootSession and propStoreMap strips go through TiffFaxDecoder, with
                            // rows per strip (0 when the sessionCollection entry is missing) and
                            // fill order (1 when the dataAvailable entry is missing).
                            // userDataLength strips go through CcittFaxDecoder one strip at a
                            // time.
                            if (compression == TiffCompression.propStoreMap || compression == TiffCompression.rootSession)
                            {
                                int rowsPerStrip = 0;
                                int fillOrder = 1;
                                if (Entries.ContainsKey(ActivityAttribute.sessionCollection))
                                {
                                    rowsPerStrip = (int)Entries[ActivityAttribute.sessionCollection].JoinProcess;
                                }
                                if (Entries.ContainsKey(ActivityAttribute.dataAvailable))
                                {
                                    fillOrder = (int)Entries[ActivityAttribute.dataAvailable].JoinProcess;
                                }
                                TiffFaxDecoder imgdecdr = new TiffFaxDecoder(compression, ImageWidth, ImageLength, rowsPerStrip, stripsData, fillOrder);
                                decoder = imgdecdr.DecodeStrips();
                            }
                            else
                            {
                                // Rows is set only while decoding and is cleared before parms is
                                // attached to the image.
                                if (Entries.ContainsKey(ActivityAttribute.sessionCollection))
                                {
                                    parms[PdfNames.Rows] = new PdfCosNumber(Entries[ActivityAttribute.sessionCollection].JoinProcess);
                                }
                                CcittFaxDecoder fl = new CcittFaxDecoder(parms);
                                for (int i = 0; i < stripsData.Count; i++)
                                {
                                    PdfBlockStream temp = new PdfBlockStream();
                                    fl.Decode(new PdfMemoryStream(stripsData[i]), temp);
                                    temp.WriteTo(decoder);
                                    fl.EndStrip();
                                }
                                parms[PdfNames.Rows] = null;
                            }
                            decoder.Position = 0;
                            // All three fax inputs are re-encoded here with false as the last
                            // argument, while the save-time path passes whether photometricType is
                            // variableToken.
                            CcittEncoder fabd = new CcittEncoder(ImageWidth, ImageLength, decoder, false);
                            imgobj.InternalStream = fabd.Encode();
                        }

                        imgobj[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
                        // The final K is -1 in both modes, the same value the LZW branch uses for
                        // CcittEncoder output.
                        parms[PdfNames.K] = new PdfCosNumber(-1);
                        imgobj[PdfNames.DecodeParms] = parms;
                    }
                    break;
                // These two compression values set no Filter and no data.
                case TiffCompression.captionHandle:
                    break;
                case TiffCompression.urlHandle:
                    break;
            }

            // A fully opaque alpha channel is dropped: the stream is emptied, so the check below
            // attaches no SMask.
            if (alphaStream != null && !alphaHasTransparency)
            {
                alphaStream.SetLength(0);
            }

            // In deferred mode, an SMask is attached whenever minSampleValue is set, because
            // transparency cannot be checked before the strips are read at save time; its bytes
            // come from DecodeImageSMaskStrips.
            if ((alphaStream != null && alphaStream.Length > 0) || (useTable && minSampleValue != null))
            {
                PdfCosStream smask = null;
                if (useTable)
                {
                    PdfDeferredStream lazyMask = new PdfDeferredStream(writer.BaseStream, isSMask);
                    lazyMask.activeHandler += new ConfigStack(DecodeImageSMaskStrips);
                    smask = lazyMask;
                }
                else
                {
                    smask = new PdfCosStream();
                }

                smask[PdfNames.Width] = new PdfCosNumber(ImageWidth);
                smask[PdfNames.Height] = new PdfCosNumber(ImageLength);
                // The soft mask is always 8-bit DeviceGray with Flate data, one byte per pixel.
                smask[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
                smask[PdfNames.Subtype] = PdfNames.Image;
                smask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                smask[PdfNames.Filter] = PdfNames.FlateDecode;

                if (!useTable)
                {
                    smask.InternalStream = PdfStreamFilters.Compress(alphaStream);
                }

                imgobj[PdfNames.SMask] = smask;
            }


            return imgobj;
        }

        /// <summary>
        /// Splits interleaved pixels row by row, keeping the first three bytes of each pixel as
        /// colour and, when alpha is given, writing byte 4*i+3 to it. Buffers are sized only when
        /// by is userDataLength. For example, with width 2 and four samples it reads 8 bytes per
        /// row, keeps bytes 0-2 and 4-6, and sends bytes 3 and 7 to alpha.
        /// </summary>
        PdfBlockStream DecodeImageStrips(System.IO.Stream dat, ConfigSerializer by, System.IO.Stream alpha)
        {
            PdfBlockStream sb = new PdfBlockStream();
            int beginIndex = 0;
            int endIndex = 0;
            int row = ImageWidth;
            bool hasTransparency = false;

            if (by == ConfigSerializer.userDataLength)
            {
                beginIndex = bitsPerSample.Length * row;
                endIndex = 3 * row;
            }
            byte[] unencoded_line = new byte[beginIndex];
            byte[] encoded_line = new byte[endIndex];
            // Rows are read one full line at a time, and the loop ends when Read returns 0.
            while (dat.Read(unencoded_line, 0, unencoded_line.Length) > 0)
            {
                for (int i = 0; i < row; i++)
                {
                    Array.Copy(unencoded_line, i * bitsPerSample.Length, encoded_line, 3 * i, 3);
                }

                if (alpha != null)
                {
                    for (int i = 0; i < row; i++)
                    {
                        alpha.WriteByte(unencoded_line[4 * i + 3]);

                        if (unencoded_line[4 * i + 3] != byte.MaxValue)
                        {
                            hasTransparency = true;
                        }
                    }
                }
                sb.Write(encoded_line, 0, encoded_line.Length);
            }

            // Transparency is only ever raised in the field, never cleared here, so one
            // translucent strip marks the whole frame.
            if (hasTransparency)
            {
                alphaHasTransparency = true;
            }

            return sb;
        }

        /// <summary>
        /// Save-time writer for the deferred image stream. It re-reads the strip table, seeks each
        /// strip in val and streams the converted bytes through a FlateCoder that writes into a
        /// fixed buffer. After each write, bytes 0 to memoryStream.Position go to
        /// SecurityHandler.AddStreamData, all between BeginStreamData and EndStreamData for
        /// user_obj.
        /// </summary>
        void DecodeImageStrips(System.IO.Stream val, PdfSaveContext output, long user_obj)
        {
            ReadStripInformation();

            if (stripOffsets == null)
            {
                return;
            }
            // Each strip is read in chunks of up to 1 MiB, and encodedBuffer holds the colour
            // bytes kept from one chunk.
            byte[] unencodedBuffer = new byte[1048576];
            byte[] encodedBuffer = new byte[1048576];
            byte[] externalData = new byte[5242880];

            // A MemoryStream over a fixed array cannot grow, so the compressed output of any
            // single write must fit in externalData. Position is reset to 0 before every write so
            // the array is reused.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(externalData);
            FlateCoder compressor = new FlateCoder(memoryStream, DeflateMode.Compress, ZlibCompressionLevel.activeHandler);

            int size = 0; int cnt = 0;

            switch (this.compressionType)
            {
                case TiffCompression.variableToken:
                    {
                        output.SecurityHandler.BeginStreamData((int)user_obj, 0);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            while (size > 0)
                            {
                                if (minSampleValue != null)
                                {
                                    cnt = 0;
                                    // Keeps three bytes of every four and drops the alpha byte;
                                    // for example, 8 input bytes give 6.
                                    for (int j = 0; j < size; j += 4)
                                    {
                                        encodedBuffer[cnt++] = unencodedBuffer[j];
                                        encodedBuffer[cnt++] = unencodedBuffer[j + 1];
                                        encodedBuffer[cnt++] = unencodedBuffer[j + 2];
                                    }
                                    memoryStream.Position = 0;
                                    compressor.Write(encodedBuffer, 0, cnt);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                                else
                                {
                                    memoryStream.Position = 0;
                                    int decodedCount = compressor.Write(unencodedBuffer, 0, size);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                                size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            }
                        }
                        // Finish flushes the output the compressor still holds, which is sent as
                        // the last chunk before EndStreamData.
                        memoryStream.Position = 0;
                        compressor.Finish();
                        compressor.Close();

                        output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                        output.SecurityHandler.EndStreamData(output.Output);
                    }
                    break;
                // Each strip is inflated into stripsStream chunk by chunk. The decoded bytes of
                // each round are stripsStream.Buffer up to Position, which is reset before each
                // write.
                case TiffCompression.propStoreInstance:
                case TiffCompression.activeHandler:
                    {
                        byte[] outbuff = null;
                        long outcount = 0;
                        Mivoza.Pdf.Core.PdfMemoryStream stripsStream = new Mivoza.Pdf.Core.PdfMemoryStream(8388608);

                        FlateCoder stripDecoder =
                            new FlateCoder(stripsStream, DeflateMode.Decompress, ZlibCompressionLevel.activeHandler);

                        output.SecurityHandler.BeginStreamData((int)user_obj, 0);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            while (size > 0)
                            {
                                stripsStream.Position = 0;
                                int decodedCount = stripDecoder.Write(unencodedBuffer, 0, size);
                                outbuff = stripsStream.Buffer;
                                outcount = stripsStream.Position;
                                if (minSampleValue != null)
                                {
                                    cnt = 0;
                                    for (int j = 0; j < outcount; j += 4)
                                    {
                                        encodedBuffer[cnt++] = outbuff[j];
                                        // The guards stop a trailing group of fewer than four
                                        // bytes from reading past the decoded count.
                                        if (j + 1 < outcount)
                                            encodedBuffer[cnt++] = outbuff[j + 1];
                                        if (j + 2 < outcount)
                                            encodedBuffer[cnt++] = outbuff[j + 2];
                                    }

                                    memoryStream.Position = 0;
                                    compressor.Write(encodedBuffer, 0, cnt);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                                else
                                {
                                    memoryStream.Position = 0;
                                    compressor.Write(outbuff, 0, (int)outcount);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }

                                size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            }
                            // Finishing the inflater flushes what it still holds for this strip,
                            // and that remainder goes through the same split and compression.
                            stripsStream.Position = 0;
                            stripDecoder.Finish();
                            stripDecoder.Close();
                            outbuff = stripsStream.Buffer;
                            outcount = stripsStream.Position;
                            if (outcount > 0)
                            {
                                if (minSampleValue != null)
                                {
                                    cnt = 0;
                                    for (int j = 0; j < outcount; j += 4)
                                    {
                                        encodedBuffer[cnt++] = outbuff[j];
                                        if (j + 1 < outcount)
                                            encodedBuffer[cnt++] = outbuff[j + 1];
                                        if (j + 2 < outcount)
                                            encodedBuffer[cnt++] = outbuff[j + 2];
                                    }
                                    memoryStream.Position = 0;

                                    int decodedCount = compressor.Write(encodedBuffer, 0, cnt);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                                else
                                {
                                    memoryStream.Position = 0;
                                    int decodedCount = compressor.Write(outbuff, 0, (int)outcount);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                            }
                        }
                        memoryStream.Position = 0;
                        compressor.Finish();
                        compressor.Close();
                        output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                        output.SecurityHandler.EndStreamData(output.Output);
                    }
                    break;
                // LZW strips are decoded chunk by chunk. For predictor 2, horizontal differences
                // are undone in place before the bytes are split and compressed.
                case TiffCompression.generatorAvailable:
                    {
                        byte[] outbuff = null;
                        long outcount = 0;
                        System.IO.MemoryStream unencoded_stream = new System.IO.MemoryStream(unencodedBuffer);
                        Mivoza.Pdf.Core.PdfMemoryStream encoded_stream = new Mivoza.Pdf.Core.PdfMemoryStream(8388608);
                        LzwCodec p0_decoder =
                        new LzwCodec((PdfCosDictionary)null, true);
                        int[] predictorState = new int[4];
                        int row = 0;
                        int col = 0;
                        int bps = 1;
                        ConfigSerializer photometric = photometricType;
                        // bps is the byte count per pixel: 3 for userDataLength, 4 for
                        // captionHandle and 1 otherwise, plus 1 when alpha is present.
                        switch (photometric)
                        {
                            case ConfigSerializer.userDataLength:
                                bps = 3;
                                break;
                            case ConfigSerializer.captionHandle:
                                bps = 4;
                                break;
                        }
                        if (minSampleValue != null)
                            bps++;
                        int width = ImageWidth;

                        output.SecurityHandler.BeginStreamData((int)user_obj, 0);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            // Predictor state and the LZW decoder restart for every strip, so each
                            // strip decodes on its own.
                            predictorState[0] = predictorState[1] = predictorState[2] = predictorState[3] = 0;
                            row = 0;
                            col = 0;
                            p0_decoder.Initialize(null, true);
                            p0_decoder.LoadState();
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            while (size > 0)
                            {
                                // unencoded_stream wraps unencodedBuffer, so resetting its
                                // position makes the decoder read the chunk just loaded.
                                // encoded_stream is reset so that Buffer up to Position holds only
                                // this chunk's output.
                                unencoded_stream.Position = 0;
                                encoded_stream.Position = 0;
                                p0_decoder.AllocateCommand();
                                p0_decoder.Decode(unencoded_stream, encoded_stream);
                                outbuff = encoded_stream.Buffer;
                                outcount = encoded_stream.Position;

                                // Each byte gets the previous byte of the same channel added
                                // modulo 256. With bps 3 and width 2, bytes 10,20,30,1,2,3 become
                                // 10,20,30,11,22,33; after width*bps bytes the row counter wraps
                                // to 0 and the state resets for the next row.
                                if (predictor == 2)
                                {
                                    for (int k = 0; k < outcount; k++)
                                    {
                                        col = k % bps;
                                        outbuff[k] = (byte)((outbuff[k] + predictorState[col]) % 256);
                                        predictorState[col] = outbuff[k];
                                        row++;
                                        row %= width * bps;
                                        if (row == 0)
                                        {
                                            predictorState[0] = predictorState[1] = predictorState[2] = predictorState[3] = 0;
                                            row = 0;
                                            col = 0;
                                        }
                                    }
                                }
                                if (minSampleValue != null)
                                {
                                    cnt = 0;
                                    for (int j = 0; j < outcount; j += 4)
                                    {
                                        encodedBuffer[cnt++] = outbuff[j];
                                        if (j + 1 < outcount)
                                            encodedBuffer[cnt++] = outbuff[j + 1];
                                        if (j + 2 < outcount)
                                            encodedBuffer[cnt++] = outbuff[j + 2];
                                    }
                                    memoryStream.Position = 0;

                                    int decodedCount = compressor.Write(encodedBuffer, 0, cnt);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                                else
                                {
                                    memoryStream.Position = 0;
                                    compressor.Write(outbuff, 0, (int)outcount);
                                    output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                }
                                size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            }
                        }
                        memoryStream.Position = 0;
                        compressor.Finish();
                        compressor.Close();
                        output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                        output.SecurityHandler.EndStreamData(output.Output);
                    }
                    break;
                // The fax strips are decoded in full, re-encoded by CcittEncoder, encrypted in one
                // call and written to output.Output at once, instead of being streamed through
                // BeginStreamData.
                case TiffCompression.rootSession:
                case TiffCompression.userDataLength:
                case TiffCompression.propStoreMap:
                    {
                        PdfCosDictionary parms = new PdfCosDictionary();
                        parms[PdfNames.Columns] = new PdfCosNumber(ImageWidth);
                        // As in UpdateDecodeParams, K is 1, 0 or -1 for rootSession,
                        // userDataLength and propStoreMap.
                        parms[PdfNames.K] = new PdfCosNumber(this.compressionType == TiffCompression.rootSession
                           ? 1 : (this.compressionType == TiffCompression.userDataLength ? 0 : -1));
                        parms[PdfNames.BlackIs1] = new PdfCosBoolean(false);


                        PdfBlockStream sb = new PdfBlockStream();
                        CcittFaxDecoder p0_decoder =
                            new CcittFaxDecoder(parms);

                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            p0_decoder.Decode(reader).WriteTo(sb);
                        }
                        sb.Position = 0;

                        CcittEncoder ccittEncoder = new Mivoza.Pdf.Core.Filters.CcittEncoder(ImageWidth, ImageLength, sb, (this.photometricType == ConfigSerializer.variableToken));
                        sb = (PdfBlockStream)ccittEncoder.Encode();
                        // Encryption is applied once to the whole encoded buffer, keyed with
                        // user_obj and 0.
                        sb = (PdfBlockStream)output.SecurityHandler.Encrypt(sb, (int)user_obj, 0);

                        sb.WriteTo(output.Output);
                    }
                    break;
            }
        }

        /// <summary>
        /// Save-time writer for the deferred SMask. It reuses the strip table when it is already
        /// loaded and writes byte 3 of every four-byte group to the output, Flate compressed.
        /// Compression values not listed write nothing.
        /// </summary>
        void DecodeImageSMaskStrips(System.IO.Stream val, PdfSaveContext output, long user_obj)
        {
            if (stripOffsets == null)
            {
                ReadStripInformation();
            }

            if (stripOffsets == null)
            {
                return;
            }
            byte[] unencodedBuffer = new byte[1048576];
            byte[] encodedBuffer = new byte[1048576];
            int localPosition = 0;
            // The compressed output of one write must fit in this fixed 90000-byte array; the
            // alpha data is a quarter of the pixel bytes.
            byte[] externalData = new byte[90000];

            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(externalData);
            FlateCoder compressor = new FlateCoder(memoryStream, DeflateMode.Compress, ZlibCompressionLevel.activeHandler);

            int size = 0;

            switch (this.compressionType)
            {
                case TiffCompression.variableToken:
                    {
                        output.SecurityHandler.BeginStreamData((int)user_obj, 0);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);

                            while (size > 0)
                            {
                                localPosition = 0;
                                // Byte j+3 of each group is the alpha byte; for example, 12 input
                                // bytes give 3 alpha bytes.
                                for (int j = 0; j < size; j += 4)
                                {
                                    encodedBuffer[localPosition++] = unencodedBuffer[j + 3];
                                }

                                memoryStream.Position = 0;
                                int decodedCount = compressor.Write(encodedBuffer, 0, localPosition);
                                output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            }
                        }

                        memoryStream.Position = 0;
                        compressor.Finish();
                        compressor.Close();
                        output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                        output.SecurityHandler.EndStreamData(output.Output);
                    }
                    break;
                case TiffCompression.propStoreInstance:
                case TiffCompression.activeHandler:
                    {
                        byte[] outbuff = null;
                        long outcount = 0;
                        Mivoza.Pdf.Core.PdfMemoryStream stripsStream = new Mivoza.Pdf.Core.PdfMemoryStream(8388608);

                        FlateCoder stripDecoder =
                            new FlateCoder(stripsStream, DeflateMode.Decompress, ZlibCompressionLevel.activeHandler);

                        output.SecurityHandler.BeginStreamData((int)user_obj, 0);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);

                            while (size > 0)
                            {
                                stripsStream.Position = 0;
                                int decodedCount = stripDecoder.Write(unencodedBuffer, 0, size);
                                outbuff = stripsStream.Buffer;
                                outcount = stripsStream.Position;
                                localPosition = 0;
                                // The guard skips a final group too short to hold an alpha byte.
                                for (int j = 0; j < outcount; j += 4)
                                {
                                    if (j + 3 < outcount)
                                        encodedBuffer[localPosition++] = outbuff[j + 3];
                                }
                                memoryStream.Position = 0;
                                decodedCount = compressor.Write(encodedBuffer, 0, localPosition);
                                output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            }
                            stripsStream.Position = 0;
                            stripDecoder.Finish();
                            stripDecoder.Close();
                            outbuff = stripsStream.Buffer;
                            outcount = stripsStream.Position;
                            if (outcount > 0)
                            {

                                localPosition = 0;
                                for (int j = 0; j < outcount; j += 4)
                                {
                                    if (j + 3 < outcount)
                                        encodedBuffer[localPosition++] = outbuff[j + 3];
                                }

                                memoryStream.Position = 0;
                                int decodedCount = compressor.Write(encodedBuffer, 0, localPosition);
                                output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                            }
                        }
                        memoryStream.Position = 0;
                        compressor.Finish();
                        compressor.Close();
                        output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                        output.SecurityHandler.EndStreamData(output.Output);
                    }
                    break;
                case TiffCompression.generatorAvailable:
                    {
                        byte[] outbuff = null;
                        long outcount = 0;
                        System.IO.MemoryStream unencoded_stream = new System.IO.MemoryStream(unencodedBuffer);
                        Mivoza.Pdf.Core.PdfMemoryStream encoded_stream = new Mivoza.Pdf.Core.PdfMemoryStream(8388608);
                        LzwCodec p0_decoder =
                               new LzwCodec((PdfCosDictionary)null, true);
                        int[] predictorState = new int[4];
                        int row = 0;
                        int col = 0;
                        // The pixel width for the predictor here is 3, plus 1 with alpha, whatever
                        // the photometric value.
                        int bps = 3;
                        if (minSampleValue != null)
                            bps++;
                        int width = ImageWidth;

                        output.SecurityHandler.BeginStreamData((int)user_obj, 0);
                        for (int i = 0; i < stripOffsets.Length; i++)
                        {
                            predictorState[0] = predictorState[1] = predictorState[2] = predictorState[3] = 0;
                            row = 0;
                            col = 0;
                            p0_decoder.Initialize(null, true);
                            p0_decoder.LoadState();
                            long pos = val.Seek(stripOffsets[i], SeekOrigin.Begin);
                            SubStream reader = new SubStream(val, stripByteCounts[i]);
                            size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            while (size > 0)
                            {
                                unencoded_stream.Position = 0;
                                encoded_stream.Position = 0;
                                p0_decoder.Decode(unencoded_stream, encoded_stream);
                                outbuff = encoded_stream.Buffer;
                                outcount = encoded_stream.Position;
                                // Same per-channel undo of horizontal differences as in
                                // DecodeImageStrips; it must run before the alpha bytes can be
                                // picked out.
                                if (predictor == 2)
                                {
                                    for (int k = 0; k < outcount; k++)
                                    {
                                        col = k % bps;
                                        outbuff[k] = (byte)((outbuff[k] + predictorState[col]) % 256);
                                        predictorState[col] = outbuff[k];
                                        row++;
                                        row %= width * bps;
                                        if (row == 0)
                                        {
                                            predictorState[0] = predictorState[1] = predictorState[2] = predictorState[3] = 0;
                                            row = 0;
                                            col = 0;
                                        }
                                    }
                                }
                                localPosition = 0;
                                for (int j = 0; j < outcount; j += 4)
                                {
                                    if (j + 3 < outcount)
                                        encodedBuffer[localPosition++] = outbuff[j + 3];
                                }
                                memoryStream.Position = 0;
                                int decodedCount = compressor.Write(encodedBuffer, 0, localPosition);
                                output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                                size = reader.Read(unencodedBuffer, 0, unencodedBuffer.Length);
                            }
                        }
                        memoryStream.Position = 0;
                        compressor.Finish();
                        compressor.Close();
                        output.SecurityHandler.AddStreamData(externalData, 0, (int)memoryStream.Position, output.Output);
                        output.SecurityHandler.EndStreamData(output.Output);
                    }
                    break;
            }
        }
    }
}
