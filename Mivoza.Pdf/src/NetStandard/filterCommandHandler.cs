/*
 * Two chained image stages that each pass calls on to the inherited nextContainer. PaneProvider
 * first maps its integer argument through the inherited childHandler's Uncheck, while
 * ClientSettings forwards its two ImageDataBlock calls unchanged. Each class has a static
 * CloneDockingPane factory that builds an instance from the same two constructor arguments and
 * returns it typed as ActivatorType, so callers can create either stage without naming its class.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Every override here calls the same-named method on nextContainer, so the result is whatever
    /// the next stage returns for the translated value.
    /// </summary>
    internal class PaneProvider : ChainedImageStage
    {
        /// <summary>
        /// Both arguments go straight to the base constructor; nothing else is set up here.
        /// </summary>
        protected internal PaneProvider(ActivatorType variableToken, Jp2ColorSpecification rootSession) : base(variableToken,
            rootSession)
        {
        }

        /// <summary>
        /// Builds a new PaneProvider from the two arguments and hands it back typed as
        /// ActivatorType.
        /// </summary>
        internal static ActivatorType CloneDockingPane(ActivatorType variableToken, Jp2ColorSpecification rootSession)
        {
            return new PaneProvider(variableToken, rootSession);
        }

        /// <summary>
        /// The ImageDataBlock argument is forwarded as is; only the int goes through Uncheck.
        /// </summary>
        internal override ImageDataBlock DetachSymbol(ImageDataBlock variableToken, int rootSession)
        {
            return this.nextContainer.DetachSymbol(variableToken, this.childHandler.Uncheck(rootSession));
        }

        internal override ImageDataBlock DeleteSolution(ImageDataBlock variableToken, int rootSession)
        {
            return this.nextContainer.DeleteSolution(variableToken, this.childHandler.Uncheck(rootSession));
        }

        /// <summary>
        /// The single-integer overrides replace the value with childHandler.Uncheck(value) before
        /// forwarding, so nextContainer never receives the untranslated integer.
        /// </summary>
        internal override int DisposeNetwork(int variableToken)
        {
            return this.nextContainer.DisposeNetwork(this.childHandler.Uncheck(variableToken));
        }

        internal override int BatchBuildToolbox(int variableToken)
        {
            return this.nextContainer.BatchBuildToolbox(this.childHandler.Uncheck(variableToken));
        }

        internal override int EditBuilder(int variableToken)
        {
            return this.nextContainer.EditBuilder(this.childHandler.Uncheck(variableToken));
        }

        internal override int EnableNode(int variableToken)
        {
            return this.nextContainer.EnableNode(this.childHandler.Uncheck(variableToken));
        }

        internal override int TogglePage(int variableToken)
        {
            return this.nextContainer.TogglePage(this.childHandler.Uncheck(variableToken));
        }

        internal override int AttachCommand(int variableToken)
        {
            return this.nextContainer.AttachCommand(this.childHandler.Uncheck(variableToken));
        }

        internal override int CopyPage(int variableToken)
        {
            return this.nextContainer.CopyPage(this.childHandler.Uncheck(variableToken));
        }

        internal override int DeployGroup(int variableToken)
        {
            return this.nextContainer.DeployGroup(this.childHandler.Uncheck(variableToken));
        }

        /// <summary>
        /// In the two-integer calls only the second integer goes through Uncheck and the first
        /// passes unchanged, so RebuildView(a, b) becomes nextContainer.RebuildView(a, Uncheck(b)).
        /// </summary>
        internal override int RebuildView(int variableToken, int rootSession)
        {
            return this.nextContainer.RebuildView(variableToken, this.childHandler.Uncheck(rootSession));
        }

        internal override int CloseMenuItem(int variableToken, int rootSession)
        {
            return this.nextContainer.CloseMenuItem(variableToken, this.childHandler.Uncheck(rootSession));
        }
    }
    /// <summary>
    /// Forwards to nextContainer without translating anything. Only these two methods are
    /// overridden here, so every other member keeps the ChainedImageStage behaviour.
    /// </summary>
    internal class ClientSettings : ChainedImageStage
    {
        protected internal ClientSettings(ActivatorType variableToken, Jp2ColorSpecification rootSession) : base(variableToken,
            rootSession)
        {
        }

        /// <summary>
        /// Same factory shape as PaneProvider's, returning a new ClientSettings typed as
        /// ActivatorType.
        /// </summary>
        internal static ActivatorType CloneDockingPane(ActivatorType variableToken, Jp2ColorSpecification rootSession)
        {
            return new ClientSettings(variableToken, rootSession);
        }

        internal override ImageDataBlock DetachSymbol(ImageDataBlock variableToken, int rootSession)
        {
            return this.nextContainer.DetachSymbol(variableToken, rootSession);
        }

        /// <summary>
        /// As with DetachSymbol above, both arguments reach nextContainer exactly as given.
        /// </summary>
        internal override ImageDataBlock DeleteSolution(ImageDataBlock variableToken, int rootSession)
        {
            return this.nextContainer.DeleteSolution(variableToken, rootSession);
        }
    }
}
