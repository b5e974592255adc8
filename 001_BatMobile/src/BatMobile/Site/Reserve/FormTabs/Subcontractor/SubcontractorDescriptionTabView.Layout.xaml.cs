/*
 * Builds the subcontractor description tab entirely in code: state choices, correction buttons,
 * two quitus signature blocks, an appointments section, a comment editor and a photo gallery,
 * stacked vertically in a scroll view. Every binding path is relative to the view's binding
 * context, so each control reads from and sends commands to the same subcontractor edition view
 * model. Signature paths are dotted through that view model's quitus property.
 */
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Site.Reserve.OBVOBEX;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
    public partial class SubcontractorDescriptionTabView : ContentView
    {
        /// <summary>
        /// Name of the view model property that holds the quitus state, used as the prefix of
        /// dotted paths such as "QuitusEditionViewModel.CanShowSignatures".
        /// </summary>
        private static readonly string QuitusPath = nameof(ReserveEditionSubcontractorViewModel.QuitusEditionViewModel);

        public SubcontractorDescriptionTabView()
        {
            BuildLayout();
        }

        private void BuildLayout()
        {
            var stateButtons = new StateRadioButtons();
            stateButtons.SetBinding(StateRadioButtons.StateValuesProperty, nameof(ReserveEditionSubcontractorViewModel.StateValues));
            // Two-way, so picking a button writes the new value back into State rather than only
            // displaying it.
            stateButtons.SetBinding(StateRadioButtons.SelectedStateProperty, nameof(ReserveEditionSubcontractorViewModel.State), BindingMode.TwoWay);

            var correctButton = new Button();
            correctButton.SetBinding(Button.CommandProperty, nameof(ReserveEditionSubcontractorViewModel.CorrectCommand));
            // The value produced by the localization extension, created here without a service
            // provider, supplies the button text.
            correctButton.SetBinding(Button.TextProperty, new LocExtension { Dict = "Wording.Business", Assembly = "BatMobile", Text = "reservCorrection" }.ProvideValue(null));

            var cancelButton = new Button();
            cancelButton.SetBinding(Button.CommandProperty, nameof(ReserveEditionSubcontractorViewModel.CancelCorrectionCommand));
            cancelButton.SetBinding(Button.TextProperty, new LocExtension { Dict = "Wording.Business", Assembly = "BatMobile", Text = "reservCorrectionCanceled" }.ProvideValue(null));

            var signaturesContainer = new StackLayout();
            // Hiding this container hides both signature blocks together, whatever each block's
            // own visibility flags say.
            signaturesContainer.SetBinding(VisualElement.IsVisibleProperty, QuitusPath + "." + nameof(QuitusSignatureEditionViewModel.CanShowSignatures));

            // Subcontractor signature
            signaturesContainer.Children.Add(CreateSignatureBlock(
                QuitusSignatureMode.Subcontractor,
                nameof(QuitusSignatureEditionViewModel.ShowSubcontractorSignature),
                nameof(QuitusSignatureEditionViewModel.SubcontractorSignature)));

            // Client signature
            signaturesContainer.Children.Add(CreateSignatureBlock(
                QuitusSignatureMode.Client,
                nameof(QuitusSignatureEditionViewModel.ShowClientSignature),
                nameof(QuitusSignatureEditionViewModel.ClientSignature)));

            var appointmentsView = new AppointmentsFieldTemplate();
            // The appointments template gets the nested field view model as its own binding
            // context, so its internal bindings resolve against that object instead of the tab's
            // view model.
            appointmentsView.SetBinding(BindingContextProperty, nameof(ReserveEditionSubcontractorViewModel.AppointmentsSubcontractorFieldViewModel));

            var commentTitle = new Label();
            commentTitle.SetBinding(Label.TextProperty, nameof(ReserveEditionSubcontractorViewModel.SousTraitantCommentaireTitle));

            var commentEditor = new Editor();
            // Two-way so typed text flows back into the comment property.
            commentEditor.SetBinding(Editor.TextProperty, nameof(ReserveEditionSubcontractorViewModel.SousTraitantCommentaire), BindingMode.TwoWay);

            var photoGallery = new PieceJointeGallery();
            photoGallery.SetBinding(PieceJointeGallery.GetPlanCropInfosActionProperty, nameof(ReserveEditionSubcontractorViewModel.GetPlanCropInfosAction));
            photoGallery.SetBinding(PieceJointeGallery.DeleteItemCommandProperty, nameof(ReserveEditionSubcontractorViewModel.DeletePhotoCommand));
            photoGallery.SetBinding(PieceJointeGallery.AddItemCommandProperty, nameof(ReserveEditionSubcontractorViewModel.AddPhotoCommand));
            photoGallery.SetBinding(PieceJointeGallery.AnnotateItemCommandProperty, nameof(ReserveEditionSubcontractorViewModel.AnnotatePhotoCommand));
            photoGallery.SetBinding(PieceJointeGallery.OpenItemCommandProperty, nameof(ReserveEditionSubcontractorViewModel.OpenFullScreenCommand));
            // The gallery's enabled state follows IsEditable, so the photo commands above are only
            // reachable while the reserve is editable.
            photoGallery.SetBinding(PieceJointeGallery.IsGalleryEnabledProperty, nameof(ReserveEditionSubcontractorViewModel.IsEditable));

            // Children are listed in the on-screen top-to-bottom order; the outer ScrollView lets
            // the whole tab scroll as one.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        stateButtons,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { correctButton, cancelButton }
                        },
                        signaturesContainer,
                        appointmentsView,
                        commentTitle,
                        commentEditor,
                        photoGallery
                    }
                }
            };
        }

        /// <summary>
        /// Builds one party's signature block: a resign button, the signature image and a sign
        /// button. Both buttons send the same mode as their command parameter, so the shared
        /// SignCommand and ResignCommand can tell which party is meant.
        /// </summary>
        private static View CreateSignatureBlock(QuitusSignatureMode mode, string showSignatureProperty, string signatureProperty)
        {
            var showSignaturePath = QuitusPath + "." + showSignatureProperty;

            var resignButton = new Button { CommandParameter = mode };
            resignButton.SetBinding(Button.CommandProperty, nameof(ReserveEditionSubcontractorViewModel.ResignCommand));
            // Resign shows when the show flag is true; the sign button below binds the same path
            // through InvertedBoolConverter, so only one of the two is visible. For example,
            // ShowClientSignature false gives a visible sign button and a hidden resign button.
            resignButton.SetBinding(VisualElement.IsVisibleProperty, showSignaturePath);

            var signatureImage = new Image();
            // The image has no visibility binding and stays in the block regardless of the show
            // flag.
            signatureImage.SetBinding(Image.SourceProperty, QuitusPath + "." + signatureProperty);

            var signButton = new Button { CommandParameter = mode };
            signButton.SetBinding(Button.CommandProperty, nameof(ReserveEditionSubcontractorViewModel.SignCommand));
            signButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(showSignaturePath, converter: new InvertedBoolConverter()));

            return new StackLayout
            {
                Children = { resignButton, signatureImage, signButton }
            };
        }
    }
}
