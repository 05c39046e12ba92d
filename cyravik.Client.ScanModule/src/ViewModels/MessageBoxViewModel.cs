/*
 * Backs a message dialog as a Caliburn.Micro screen and is exported through MEF under its own
 * type. The constructor fixes the text, picks an icon path from the message type and decides which
 * buttons show, so nothing changes after that. OK and Cancel close the screen through
 * TryCloseAsync, passing true or false as the dialog result.
 */
using Caliburn.Micro;
using cyravik.Client.ScanModuleCommon;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;


namespace cyravik.Client.ScanModule.ViewModels
{
    [Export(typeof(MessageBoxViewModel))]
    public class MessageBoxViewModel : Screen
    {
        /// <summary>
        /// The title becomes the window caption. A null or empty okText or cancelText hides that
        /// button.
        /// </summary>
        public MessageBoxViewModel(string messageText, string messageTitle, string okText, string cancelText, MessageBoxType messageBoxType = MessageBoxType.Question)
        {
            DisplayName = messageTitle;
            MessageText = messageText;
            OKText = okText;
            CancelText = cancelText;

            //Set Icon
            switch (messageBoxType)
            {
                case MessageBoxType.Info:
                    MessageBoxIcon = @"..\Icons\icon_info_32.png";
                    break;
                case MessageBoxType.Warn:
                    MessageBoxIcon = @"..\Icons\icon_warn_32.png";
                    break;
                case MessageBoxType.Error:
                    MessageBoxIcon = @"..\Icons\icon_error_32.png";
                    break;
                case MessageBoxType.Question:
                    MessageBoxIcon = @"..\Icons\icon_questionmark_32.png";
                    break;

                // Any value outside the four known types falls back to the info icon.
                default:
                    MessageBoxIcon = @"..\Icons\icon_info_32.png";
                    break;
            }
            // The properties themselves never raise change events, so the constructor raises them
            // here for the icon and button flags.
            NotifyOfPropertyChange(() => MessageBoxIcon);

            //Set Buttons Visibility
            IsOKButtonVisible = !string.IsNullOrEmpty(okText);
            // For example, okText "Yes" with cancelText "" shows only the OK button.
            NotifyOfPropertyChange(() => IsOKButtonVisible);
            IsCancelButtonVisible = !string.IsNullOrEmpty(cancelText);
            NotifyOfPropertyChange(() => IsCancelButtonVisible);

        }

        public string MessageText
        {
            get;
            private set;
        }

        public string OKText
        {
            get;
            private set;
        }

        public string CancelText
        {
            get;
            private set;
        }

        public string MessageBoxIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// These flags have public setters but raise no change event, so values set after
        /// construction are not pushed to a bound view.
        /// </summary>
        public bool IsCancelButtonVisible
        {
            get;
            set;
        }

        public bool IsOKButtonVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Only OK closes with true, so callers can tell it apart from Cancel.
        /// </summary>
        public void OK()
        {
            TryCloseAsync(true);
        }

        public void Cancel()
        {
            // False here is what lets a caller tell a cancelled dialog from an accepted one.
            TryCloseAsync(false);
        }
    }
}
