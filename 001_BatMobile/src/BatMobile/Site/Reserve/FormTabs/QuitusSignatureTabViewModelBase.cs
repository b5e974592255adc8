/*
 * Base view model for a tab that shows a client signature. Subclasses supply the reserve through
 * GetSignatureReserve. The base reports whether the signature area is visible and whether a
 * signature exists, and turns the reserve's base64 Signature string into an ImageSource.
 * Subclasses call RefreshSignatureInfos to raise a change for visibility and reload the image.
 */
using System;
using System.IO;
using BatMobile.Modules;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OBVOBEX;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.FormTabs
{
    public abstract class QuitusSignatureTabViewModelBase : ObservableObject
    {
        private ImageSource _signature;

        protected ReserveModelBase _reserve;

        protected abstract IReserveSignaturable GetSignatureReserve();

        public bool ShouldSignatureBeVisible
        {
            // Shown only for the OBVOBEX module, and only when a signaturable reserve exists.
            get { return GetSignatureReserve() != null && _reserve.GetModule() == ApplicationModule.OBVOBEX; }
        }

        public bool HasSignature
        {
            get { return GetSignatureReserve() != null && Signature != null; }
        }

        public ImageSource Signature
        {
            get
            {
                return _signature;
            }

            set
            {
                _signature = value;
                OnPropertyChanged(nameof(Signature));
                // HasSignature is derived from Signature, so its listeners must be told when
                // Signature changes.
                OnPropertyChanged(nameof(HasSignature));
            }
        }

        protected QuitusSignatureTabViewModelBase(ReserveModelBase reserve)
        {
            _reserve = reserve;
        }

        protected void RefreshSignatureInfos()
        {
            OnPropertyChanged(nameof(ShouldSignatureBeVisible));
            InitClientSignature();
        }

        protected void InitClientSignature()
        {
            IReserveSignaturable signaturableReserve = GetSignatureReserve();

            // With no signaturable reserve, the current Signature is left unchanged rather than
            // cleared.
            if (signaturableReserve != null)
            {
                // The stream factory runs only when the image is loaded, so decoding happens then.
                Signature = ImageSource.FromStream(() =>
                {
                    try
                    {
                        return new MemoryStream(Convert.FromBase64String(signaturableReserve.Signature));
                    }
                    catch (Exception)
                    {
                        // A null or malformed base64 string makes Convert.FromBase64String throw,
                        // and this gives an empty image instead of an error.
                        return Stream.Null;
                    }
                });
            }
        }
    }
}
