using System;

namespace Pridabex.Services.Client.ViewModel.Messages
{
    /// <summary>
    /// The person (AsPerson) or the device (AsDevice) signed out.
    /// </summary>
    internal class LogoutMessage
    {
        public LogoutMessage(bool isTokenExpired, bool deviceDeleted)
        {
            AsPerson = isTokenExpired;
            AsDevice = deviceDeleted;
        }

        public bool AsPerson { get; }
        public bool AsDevice { get; }
    }

    internal class CompanyProfileLoadedMessage
    {
        public CompanyProfileLoadedMessage(bool fromPerson, bool fromDevice)
        {
            FromPerson = fromPerson;
            FromDevice = fromDevice;
        }

        public bool FromPerson { get; }
        public bool FromDevice { get; }
    }

    /// <summary>
    /// The person signed in or the device was activated, and its data is loaded.
    /// </summary>
    internal class AuthenticatedMessage
    {
        public AuthenticatedMessage(bool person, bool device)
        {
            AsPerson = person;
            AsDevice = device;
        }

        public bool AsPerson { get; }
        public bool AsDevice { get; }
    }

    /// <summary>
    /// The activated device holds a licence.
    /// </summary>
    internal class AdquiredLicenseMessage
    {
        public AdquiredLicenseMessage(string licenseCode)
        {
            LicenseCode = licenseCode;
        }

        public string LicenseCode { get; }
    }

    internal class NavigateToMessage
    {
        public NavigateToMessage(Type viewModel, bool isRoot)
        {
            ViewModel = viewModel;
            IsRoot = isRoot;
        }

        public Type ViewModel { get; }
        public bool IsRoot { get; }
    }

    internal class TitleMessage
    {
        public TitleMessage(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    /// <summary>
    /// Closes the cloud window and hands control back to the main program.
    /// </summary>
    internal class CloseCloudServices
    {
        public CloseCloudServices(bool close)
        {
            Close = close;
        }

        public bool Close { get; }
    }
}
