using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfGsubTable : OtfTable
    {
        private ushort variableToken;
        private ushort rootSession;
        private ushort lastCategory;
        private ushort currentWrapper;
        private ushort lineMap;
        private OtfScriptListTable idCollection;
        private FeatureListTable lastData;
        private LookupListTable previousUri;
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
                return variableToken;
            }

            set
            {
                variableToken = value;
            }
        }

        internal ushort MinorVersion
        {
            get
            {
                return rootSession;
            }

            set
            {
                rootSession = value;
            }
        }

        internal ushort ScriptListOffset
        {
            get
            {
                return lastCategory;
            }

            set
            {
                lastCategory = value;
            }
        }

        internal ushort FeatureListOffset
        {
            get
            {
                return currentWrapper;
            }

            set
            {
                currentWrapper = value;
            }
        }

        internal ushort LookupListOffset
        {
            get
            {
                return lineMap;
            }

            set
            {
                lineMap = value;
            }
        }

        internal OtfScriptListTable ScriptList
        {
            get
            {
                return idCollection;
            }

            set
            {
                idCollection = value;
            }
        }

        internal FeatureListTable FeatureList
        {
            get
            {
                return lastData;
            }

            set
            {
                lastData = value;
            }
        }

        internal LookupListTable LookupList
        {
            get
            {
                return previousUri;
            }

            set
            {
                previousUri = value;
            }
        }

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

        internal static OtfGsubTable CheckTreeNode(Stream stream, uint rootSession, OtfFeatureOptions userDataLength)
        {
            long initialPosition = stream.Position;
            OtfGsubTable test = new OtfGsubTable();

            if (rootSession > 0)
            {
                test.IsValid = ((initialPosition + rootSession > stream.Length) ? false : true);
            }

            test.variableToken = ClearStream(stream, ref test.isValid);
            test.rootSession = ClearStream(stream, ref test.isValid);
            test.lastCategory = ClearStream(stream, ref test.isValid);
            test.currentWrapper = ClearStream(stream, ref test.isValid);
            test.lineMap = ClearStream(stream, ref test.isValid);

            long dataPosition = stream.Seek(initialPosition + test.lastCategory, SeekOrigin.Begin);

            test.idCollection = OtfScriptListTable.CheckTreeNode(stream, 0);

            dataPosition = stream.Seek(initialPosition + test.currentWrapper, SeekOrigin.Begin);

            test.lastData = FeatureListTable.CheckTreeNode(stream, 0, userDataLength);

            if (userDataLength.HasLang)
            {
                test.ReduceStream(test.nextTimer, FeatureTag.containerInitialized);
            }

            if (userDataLength.HasSalt)
            {
                test.ReduceStream(test.nextReason, FeatureTag.handlerDisposed);
            }

            if (userDataLength.HasDlig)
            {
                test.ReduceStream(test.outputInstance, FeatureTag.fontMap);
            }

            if (userDataLength.HasRclt)
            {
                test.ReduceStream(test.optionsHandle, FeatureTag.activeTimer);
            }

            if (userDataLength.HasRlig)
            {
                test.ReduceStream(test.colorInstance, FeatureTag.parentLine);
            }

            if (userDataLength.HasCalt)
            {
                test.ReduceStream(test.versionCache, FeatureTag.firstKeywords);
            }

            if (userDataLength.HasLiga)
            {
                test.ReduceStream(test.timerDisposed, FeatureTag.dataCount);
            }

            if (userDataLength.HasCswh)
            {
                test.ReduceStream(test.childFilter, FeatureTag.pathAvailable);
            }

            dataPosition = stream.Seek(initialPosition + test.lineMap, SeekOrigin.Begin);

            test.previousUri = LookupListTable.CheckTreeNode(stream, 0, test, null);

            return test;
        }

        internal void AttachView(List<FeatureRecord> variableToken, FeatureTag rootSession)
        {
            for (int i = 0; i < lastData.ProcessMenu.Count; i++)
            {
                if (lastData.ProcessMenu[i].RemoveConnection == rootSession)
                {
                    variableToken.Add(lastData.ProcessMenu[i]);
                }
            }
        }

        internal void ReduceStream(List<int> variableToken, FeatureTag rootSession)
        {
            HashSet<int> tempSet = new HashSet<int>();

            int i = 0;
            while (i < lastData.ProcessMenu.Count)
            {
                if (lastData.ProcessMenu[i].RemoveConnection == rootSession)
                {
                    int j = 0;
                    while (j < lastData.ProcessMenu[i].PrintStub.PublishControl.Length)
                    {
                        bool dummy = tempSet.Add(lastData.ProcessMenu[i].PrintStub.PublishControl[j]);
                        j++;
                    }
                }
                i++;
            }

            variableToken.AddRange(tempSet);
            variableToken.Sort();
        }

        internal int ProcessStream (int variableToken)
        {
            int hashIndex = variableToken;
            int i = 0;

            while (i < nextTimer.Count)
            {
                int colorIndex = nextTimer[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }

                i++;
            }

            return hashIndex;
        }

        internal int UnregisterStream(int variableToken)
        {
            int hashIndex = variableToken;
            int i = 0;
            while (i < nextReason.Count)
            {
                int colorIndex = nextReason[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }

                i++;
            }

            return hashIndex;
        }

        internal int GenerateQueue(int variableToken)
        {
            int hashIndex = variableToken;
            int i = 0;

            while (i < outputInstance.Count)
            {
                int colorIndex = outputInstance[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }

                i++;
            }

            return hashIndex;
        }

        internal int ExtractDisk(int variableToken)
        {
            int hashIndex = variableToken;
            int i = 0;

            while (i < optionsHandle.Count)
            {
                int colorIndex = optionsHandle[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }
                i++;
            }

            return hashIndex;
        }

        internal int DisposeConfig(int variableToken)
        {
            int hashIndex = variableToken;
            for (int i = 0; i < colorInstance.Count; i++)
            {
                int colorIndex = colorInstance[i];
                if ((colorIndex >= 0) && (colorIndex < previousUri.ViewDeployment.Length))
                {
                    hashIndex = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                }
            }

            return hashIndex;
        }

        internal int ShowCommand(int variableToken)
        {
            int hashIndex = variableToken;
            int i = 0;

            while (i < versionCache.Count)
            {
                int colorIndex = versionCache[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).CheckNode(hashIndex);
                    }
                }
                i++;
            }

            return hashIndex;
        }

        internal ushort[] AttachOptions(ushort[] variableToken)
        {
            ushort[] hashSet = variableToken;
            int i = 0;

            while (i < timerDisposed.Count)
            {
                int colorIndex = timerDisposed[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashSet = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).ReduceDomain(hashSet);
                    }
                }
                i++;
            }

            return hashSet;
        }

        internal ushort[] QuoteAction(ushort[] variableToken)
        {
            ushort[] hashSet = variableToken;
            int i = 0;
            while (i < childFilter.Count)
            {
                int colorIndex = childFilter[i];
                if (colorIndex >= 0)
                {
                    if (colorIndex < previousUri.ViewDeployment.Length)
                    {
                        hashSet = (previousUri.ViewDeployment[colorIndex] as SubstitutionLookup).ReduceDomain(hashSet);
                    }
                }
                i++;
            }

            return hashSet;
        }
    }
}
