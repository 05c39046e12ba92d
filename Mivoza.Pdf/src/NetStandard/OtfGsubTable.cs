/*
 * Parses a GSUB table and works out, for each enabled feature option, the sorted lookup indices
 * that apply it. Read takes the 10-byte header and seeks to the script, feature and lookup lists
 * at offsets from the table start. Between reading the feature list and the lookup list, it fills
 * one index list for each option flag set in the OtfFeatureOptions context. Eight substitution
 * methods then each walk one of those lists, passing a glyph or glyph array through every listed
 * lookup in ascending order. Lists for options that were off stay empty, so their methods return
 * the input unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfGsubTable : OtfTable
    {
        private ushort majorVersion;
        private ushort minorVersion;
        private ushort scriptListOffset;
        private ushort featureListOffset;
        private ushort lookupListOffset;
        private OtfScriptListTable scriptList;
        private FeatureListTable featureList;
        private LookupListTable lookupList;
        /// <summary>
        /// Read fills one list per option: nextTimer for HasLang, nextReason for HasSalt,
        /// outputInstance for HasDlig, optionsHandle for HasRclt, colorInstance for HasRlig,
        /// versionCache for HasCalt, timerDisposed for HasLiga and childFilter for HasCswh.
        /// </summary>
        private List<int> nextTimer;
        private List<int> nextReason;
        private List<int> outputInstance;
        private List<int> optionsHandle;
        private List<int> colorInstance;
        private List<int> versionCache;
        private List<int> timerDisposed;
        private List<int> childFilter;

        internal ushort MajorVersion
        {
            get
            {
                return majorVersion;
            }

            set
            {
                majorVersion = value;
            }
        }

        internal ushort MinorVersion
        {
            get
            {
                return minorVersion;
            }

            set
            {
                minorVersion = value;
            }
        }

        internal ushort ScriptListOffset
        {
            get
            {
                return scriptListOffset;
            }

            set
            {
                scriptListOffset = value;
            }
        }

        internal ushort FeatureListOffset
        {
            get
            {
                return featureListOffset;
            }

            set
            {
                featureListOffset = value;
            }
        }

        internal ushort LookupListOffset
        {
            get
            {
                return lookupListOffset;
            }

            set
            {
                lookupListOffset = value;
            }
        }

        internal OtfScriptListTable ScriptList
        {
            get
            {
                return scriptList;
            }

            set
            {
                scriptList = value;
            }
        }

        internal FeatureListTable FeatureList
        {
            get
            {
                return featureList;
            }

            set
            {
                featureList = value;
            }
        }

        internal LookupListTable LookupList
        {
            get
            {
                return lookupList;
            }

            set
            {
                lookupList = value;
            }
        }

        /// <summary>
        /// The lists are created here and assigned nowhere else, so the substitution methods can
        /// run even when Read added nothing.
        /// </summary>
        internal OtfGsubTable()
        {
            tag = OtfTableTag.Gsub;

            nextTimer = new List<int>();
            nextReason = new List<int>();
            outputInstance = new List<int>();
            optionsHandle = new List<int>();
            colorInstance = new List<int>();
            versionCache = new List<int>();
            timerDisposed = new List<int>();
            childFilter = new List<int>();
        }

        /// <summary>
        /// The stream must be at the table start, since that position is the base for all three
        /// list offsets. A tableLength of 0 skips the bounds check.
        /// </summary>
        internal static OtfGsubTable Read(Stream stream, uint tableLength, OtfFeatureOptions context)
        {
            long initialPosition = stream.Position;
            OtfGsubTable test = new OtfGsubTable();

            if (tableLength > 0)
            {
                test.IsValid = ((initialPosition + tableLength > stream.Length) ? false : true);
            }

            test.majorVersion = ReadUInt16(stream, ref test.isValid);
            test.minorVersion = ReadUInt16(stream, ref test.isValid);
            test.scriptListOffset = ReadUInt16(stream, ref test.isValid);
            test.featureListOffset = ReadUInt16(stream, ref test.isValid);
            test.lookupListOffset = ReadUInt16(stream, ref test.isValid);

            // Offsets are 16-bit and relative to the table: a table at 5000 with scriptListOffset
            // 10 puts the script list at 5010.
            long dataPosition = stream.Seek(initialPosition + test.scriptListOffset, SeekOrigin.Begin);

            // Passing 0 skips the sub-table's own bounds check; the other two list reads do the
            // same.
            test.scriptList = OtfScriptListTable.Read(stream, 0);

            dataPosition = stream.Seek(initialPosition + test.featureListOffset, SeekOrigin.Begin);

            test.featureList = FeatureListTable.Read(stream, 0, context);

            // These steps must come after the feature-list read, because ReduceStream scans
            // featureList. Each flag that is off leaves its list empty.
            if (context.HasLang)
            {
                test.ReduceStream(test.nextTimer, FeatureTag.containerInitialized);
            }

            if (context.HasSalt)
            {
                test.ReduceStream(test.nextReason, FeatureTag.handlerDisposed);
            }

            if (context.HasDlig)
            {
                test.ReduceStream(test.outputInstance, FeatureTag.fontMap);
            }

            if (context.HasRclt)
            {
                test.ReduceStream(test.optionsHandle, FeatureTag.activeTimer);
            }

            if (context.HasRlig)
            {
                test.ReduceStream(test.colorInstance, FeatureTag.parentLine);
            }

            if (context.HasCalt)
            {
                test.ReduceStream(test.versionCache, FeatureTag.firstKeywords);
            }

            if (context.HasLiga)
            {
                test.ReduceStream(test.timerDisposed, FeatureTag.dataCount);
            }

            if (context.HasCswh)
            {
                test.ReduceStream(test.childFilter, FeatureTag.pathAvailable);
            }

            // The lookups are read last, once every index list exists, and this table instance is
            // passed in.
            dataPosition = stream.Seek(initialPosition + test.lookupListOffset, SeekOrigin.Begin);

            test.lookupList = LookupListTable.Read(stream, 0, test, null);

            return test;
        }

        /// <summary>
        /// Appends the matching records in feature-list order; the caller's list is not cleared
        /// first.
        /// </summary>
        internal void AttachView(List<FeatureRecord> records, FeatureTag tag)
        {
            for (int i = 0; i < featureList.FeatureRecords.Count; i++)
            {
                if (featureList.FeatureRecords[i].FeatureTag == tag)
                {
                    records.Add(featureList.FeatureRecords[i]);
                }
            }
        }

        /// <summary>
        /// Merges the lookup indices of every feature record carrying the tag, drops repeats with a
        /// HashSet and sorts the result: records holding [3, 1] and [1, 5] add [1, 3, 5]. Repeats
        /// are removed only within one call; anything already in the list is kept and sorted along
        /// with the new entries.
        /// </summary>
        internal void ReduceStream(List<int> lookupIndexes, FeatureTag tag)
        {
            HashSet<int> tempSet = new HashSet<int>();

            int i = 0;
            while (i < featureList.FeatureRecords.Count)
            {
                if (featureList.FeatureRecords[i].FeatureTag == tag)
                {
                    int j = 0;
                    while (j < featureList.FeatureRecords[i].Feature.LookupListIndices.Length)
                    {
                        bool dummy = tempSet.Add(featureList.FeatureRecords[i].Feature.LookupListIndices[j]);
                        j++;
                    }
                }
                i++;
            }

            lookupIndexes.AddRange(tempSet);
            lookupIndexes.Sort();
        }

        /// <summary>
        /// Feeds the glyph through each lookup in nextTimer, in ascending index order, with each
        /// result becoming the next input. If lookup 1 turns 20 into 21 and lookup 3 turns 21 into
        /// 22, glyph 20 comes back as 22. With an empty list the glyph returns unchanged.
        /// </summary>
        internal int ProcessStream (int glyph)
        {
            int hashIndex = glyph;
            int i = 0;

            while (i < nextTimer.Count)
            {
                int colorIndex = nextTimer[i];
                if (colorIndex >= 0)
                {
                    // An index below 0 or past the lookup array is skipped instead of throwing.
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashIndex = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }

                i++;
            }

            return hashIndex;
        }

        /// <summary>
        /// The same chain, run over nextReason.
        /// </summary>
        internal int UnregisterStream(int glyph)
        {
            int hashIndex = glyph;
            int i = 0;
            while (i < nextReason.Count)
            {
                int colorIndex = nextReason[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashIndex = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }

                i++;
            }

            return hashIndex;
        }

        /// <summary>
        /// The same chain, run over outputInstance.
        /// </summary>
        internal int GenerateQueue(int glyph)
        {
            int hashIndex = glyph;
            int i = 0;

            while (i < outputInstance.Count)
            {
                int colorIndex = outputInstance[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashIndex = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }

                i++;
            }

            return hashIndex;
        }

        /// <summary>
        /// The same chain, run over optionsHandle.
        /// </summary>
        internal int ExtractDisk(int glyph)
        {
            int hashIndex = glyph;
            int i = 0;

            while (i < optionsHandle.Count)
            {
                int colorIndex = optionsHandle[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashIndex = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }
                i++;
            }

            return hashIndex;
        }

        /// <summary>
        /// The same chain, run over colorInstance, with both range checks in one condition.
        /// </summary>
        internal int DisposeConfig(int glyph)
        {
            int hashIndex = glyph;
            for (int i = 0; i < colorInstance.Count; i++)
            {
                int colorIndex = colorInstance[i];
                if ((colorIndex >= 0) && (colorIndex < lookupList.ViewDeployment.Length))
                {
                    hashIndex = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                }
            }

            return hashIndex;
        }

        /// <summary>
        /// The same chain, run over versionCache.
        /// </summary>
        internal int ShowCommand(int glyph)
        {
            int hashIndex = glyph;
            int i = 0;

            while (i < versionCache.Count)
            {
                int colorIndex = versionCache[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashIndex = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }
                i++;
            }

            return hashIndex;
        }

        /// <summary>
        /// Array form of the chain, run over timerDisposed: each lookup's ReduceDomain gets the
        /// array the previous one returned, and the last result is returned. With no lookups, the
        /// caller's own array comes back.
        /// </summary>
        internal ushort[] AttachOptions(ushort[] glyphs)
        {
            ushort[] hashSet = glyphs;
            int i = 0;

            while (i < timerDisposed.Count)
            {
                int colorIndex = timerDisposed[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashSet = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).ReduceDomain(hashSet);
                    }
                }
                i++;
            }

            return hashSet;
        }

        /// <summary>
        /// The same array chain, run over childFilter.
        /// </summary>
        internal ushort[] QuoteAction(ushort[] glyphs)
        {
            ushort[] hashSet = glyphs;
            int i = 0;
            while (i < childFilter.Count)
            {
                int colorIndex = childFilter[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < lookupList.ViewDeployment.Length)
                    {
                        hashSet = (lookupList.ViewDeployment[colorIndex] as SubstitutionLookup).ReduceDomain(hashSet);
                    }
                }
                i++;
            }

            return hashSet;
        }
    }
}
