using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class DeploymentDictionary : AspectSerializer
    {
        /// <remarks/>
        protected ushort generatorLength;

        /// <remarks/>
        private ReferenceCollection timerInstance;

        /// <remarks/>
        public DeploymentDictionary()
        {
        }

        /// <remarks/>
        internal ushort AllocateFile
        {
            get
            {
                return this.generatorLength;
            }
            set
            {
                this.generatorLength = value;
            }
        }

        /// <remarks/>
        internal ReferenceCollection OrderToolbar
        {
            get
            {
                return this.timerInstance;
            }
            set
            {
                this.timerInstance = value;
            }
        }

        internal static DeploymentDictionary CheckTreeNode(Stream variableToken, ReferenceCollection rootSession)
        {
            long cacheSize = variableToken.Position;
            DeploymentDictionary bannerFrame = null;
            bool isValid = true;
            ushort symbolGenerator = OtfTable.ReadUInt16(variableToken, ref isValid);
            if (isValid)
            {
                variableToken.Seek(-2, System.IO.SeekOrigin.Current);
                switch (symbolGenerator)
                {
                    case 1:
                        bannerFrame = OptionsManager.ReduceForm(variableToken);
                        break;
                    case 2:
                        bannerFrame = ComponentStream.AllocateSelection(variableToken);
                        break;
                    case 3:
                        bannerFrame = PageStack.UpdateStub(variableToken);
                        break;
                }
            }
            if (bannerFrame != null)
            {
                bannerFrame.timerInstance = rootSession;
            }
            return bannerFrame;
        }

        /// <remarks/>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            return null;
        }

        /// <remarks/>
        public virtual string AddAspect()
        {
            return "Context lookup";// super class
        }
    }
}
