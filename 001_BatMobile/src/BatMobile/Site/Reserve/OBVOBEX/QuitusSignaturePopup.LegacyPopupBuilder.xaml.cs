/*
 * Shows a title-parameterised signature popup. ShowPopup builds the popup, wraps it in a
 * QuitusSignaturePopupInfo and passes a one-item list to PopupManager.SendPopupInfos, returning
 * that call's page. The constructor sets size, buttons and subtitle before loading the XAML.
 */
using BatMobile.BusinessObjects.Utils;
using BatMobile.SDK.Tools;
using SolbeRia.XForms.SDK.Controls.Popups;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuitusSignaturePopup : TemplatedPopupPage
    {
        InkSignatureView _signature = null;
        System.Reflection.FieldInfo[] keysBump;
        float _drawingPath_scaleToDisplay = 1;
        float _drawingSignature_width_rate = 0.9f;
        float _drawingSignature_height_ratio = 2;

        PersistentInkDrawable _uploadInkDrawable;        
        public static TemplatedPopupPage ShowPopup(string fileUploadTitle)
        {
            return PopupManager.SendPopupInfos(new List<PopupInfo>
            {
                new QuitusSignaturePopupInfo
                {
                    Popup = new QuitusSignaturePopup(fileUploadTitle)
                }
            });
        }

        public static QuitusSignaturePopupInfo GetPopupInfo()
        {
            // The empty initializer assigns no properties, so no Popup is attached here.
            return new QuitusSignaturePopupInfo () {  } ;
        }

        public QuitusSignaturePopup(string title)
        {
            PopupWidth = 400;
            ActionType = TemplatedPopupActionType.ValidateCancel;
            // Tapping the background does not dismiss the popup.
            CloseWhenBackgroundIsClicked = false;
            // The label is a format string whose placeholder receives the title; it is set before
            // InitializeComponent, so the value exists when the XAML loads.
            QuitusSignatureModeSubTitle = string.Format( LabelUtils.GetLabel("QuitusSignatureModeInfo"),title);
            InitializeComponent();
        }
    }
}
