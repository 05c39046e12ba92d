using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class ReferenceCollection : OtfTable
    {
        private ushort variableToken;
        private ushort rootSession;
        private ushort lastCategory;
        private ushort currentWrapper;
        private ushort lineMap;
        private NetworkCollection idCollection;
        private ActivatorDictionary lastData;
        private DeploymentStack previousUri;
        private List<int> nextTimer;
        private List<int> nextReason;
        private List<int> outputInstance;
        private List<int> optionsHandle;
        private List<int> colorInstance;
        private List<int> versionCache;
        private List<int> timerDisposed;
        private List<int> childFilter;

        internal ushort CheckStore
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

        internal ushort FreeMemory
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

        internal ushort OpenBitmap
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

        internal ushort CopySelection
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

        internal ushort DisposeNode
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

        internal NetworkCollection BatchBuildPciture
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

        internal ActivatorDictionary UnregisterServer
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

        internal DeploymentStack CopyDatabase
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

        internal ReferenceCollection()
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

        internal static ReferenceCollection CheckTreeNode(Stream variableToken, uint rootSession, PathContext userDataLength)
        {
            long initialPosition = variableToken.Position;
            ReferenceCollection test = new ReferenceCollection();

            if (rootSession > 0)
            {
                test.IsValid = ((initialPosition + rootSession > variableToken.Length) ? false : true);
            }

            test.variableToken = ReadUInt16(variableToken, ref test.isValid);
            test.rootSession = ReadUInt16(variableToken, ref test.isValid);
            test.lastCategory = ReadUInt16(variableToken, ref test.isValid);
            test.currentWrapper = ReadUInt16(variableToken, ref test.isValid);
            test.lineMap = ReadUInt16(variableToken, ref test.isValid);

            long dataPosition = variableToken.Seek(initialPosition + test.lastCategory, SeekOrigin.Begin);

            test.idCollection = NetworkCollection.CheckTreeNode(variableToken, 0);

            dataPosition = variableToken.Seek(initialPosition + test.currentWrapper, SeekOrigin.Begin);

            test.lastData = ActivatorDictionary.CheckTreeNode(variableToken, 0, userDataLength);

            if (userDataLength.HideOptions)
            {
                test.ReduceStream(test.nextTimer, OptionsLoader.containerInitialized);
            }

            if (userDataLength.RemoveConfig)
            {
                test.ReduceStream(test.nextReason, OptionsLoader.handlerDisposed);
            }

            if (userDataLength.ResolveMemory)
            {
                test.ReduceStream(test.outputInstance, OptionsLoader.fontMap);
            }

            if (userDataLength.SortTextFile)
            {
                test.ReduceStream(test.optionsHandle, OptionsLoader.activeTimer);
            }

            if (userDataLength.FreePlugin)
            {
                test.ReduceStream(test.colorInstance, OptionsLoader.parentLine);
            }

            if (userDataLength.PublishDevice)
            {
                test.ReduceStream(test.versionCache, OptionsLoader.firstKeywords);
            }

            if (userDataLength.Uncheck)
            {
                test.ReduceStream(test.timerDisposed, OptionsLoader.dataCount);
            }

            if (userDataLength.ListDevice)
            {
                test.ReduceStream(test.childFilter, OptionsLoader.pathAvailable);
            }

            dataPosition = variableToken.Seek(initialPosition + test.lineMap, SeekOrigin.Begin);

            test.previousUri = DeploymentStack.CheckTreeNode(variableToken, 0, test, null);

            return test;
        }

        internal void AttachView(List<ConfigInfo> variableToken, OptionsLoader rootSession)
        {
            for (int i = 0; i < lastData.ProcessMenu.Count; i++)
            {
                if (lastData.ProcessMenu[i].RemoveConnection == rootSession)
                {
                    variableToken.Add(lastData.ProcessMenu[i]);
                }
            }
        }

        internal void ReduceStream(List<int> variableToken, OptionsLoader rootSession)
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
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).CheckNode(hashIndex);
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
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).CheckNode(hashIndex);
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
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).CheckNode(hashIndex);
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
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).CheckNode(hashIndex);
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
                    hashIndex = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).CheckNode(hashIndex);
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
                        hashIndex = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).CheckNode(hashIndex);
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
                        hashSet = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).ReduceDomain(hashSet);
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
                        hashSet = (previousUri.ViewDeployment[colorIndex] as BookmarkProvider).ReduceDomain(hashSet);
                    }
                }
                i++;
            }

            return hashSet;
        }
    }
}
