using System;
using System.Collections.Generic;
using System.Linq;

namespace Pridabex.API.Common.Organization.DTO
{
    public class CompanyBase
    {
        public Guid CompanyId { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryISOCode { get; set; }
        public string WebUrl { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string PostalCode { get; set; }
        public string BusinessID { get; set; }
        public string StateOrProvince { get; set; }
        public string Street { get; set; }
    }

    public class Company : CompanyBase
    {
        public Company() { }

        /// <summary>
        /// Copies src; a null src gives an empty company.
        /// </summary>
        public Company(Company src)
        {
            if (src == null) return;
            CompanyId = src.CompanyId; Name = src.Name; City = src.City; Country = src.Country;
            CountryISOCode = src.CountryISOCode; WebUrl = src.WebUrl; Email = src.Email; Phone = src.Phone;
            PostalCode = src.PostalCode; BusinessID = src.BusinessID; StateOrProvince = src.StateOrProvince;
            Street = src.Street; WorkPlaces = src.WorkPlaces;
        }

        public List<WorkPlace> WorkPlaces { get; set; }
    }

    public class CompanyRegistered : CompanyBase
    {
        public string PreviousLicense { get; set; }
    }

    public class Corporation
    {
        public Corporation() { }

        /// <summary>
        /// Copies src; a null src gives an empty corporation.
        /// </summary>
        public Corporation(Corporation src)
        {
            Companies = src?.Companies;
        }

        public IList<Company> Companies { get; set; }

        public bool IsEmpty => Companies == null || Companies.Count == 0;

        /// <summary>
        /// Two corporations are the same when they hold the same companies.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Corporation;
            if (other == null) return false;
            if (IsEmpty || other.IsEmpty) return IsEmpty == other.IsEmpty;
            return Companies.Select(c => c.CompanyId).OrderBy(id => id)
                   .SequenceEqual(other.Companies.Select(c => c.CompanyId).OrderBy(id => id));
        }
    }

    public class WorkPlace
    {
        public WorkPlace() { }

        /// <summary>
        /// Copies src; a null src gives an empty workplace.
        /// </summary>
        public WorkPlace(WorkPlace src)
        {
            if (src == null) return;
            WorkPlaceId = src.WorkPlaceId; Name = src.Name; City = src.City; StateOrProvince = src.StateOrProvince;
            Street = src.Street; PostalCode = src.PostalCode; Email = src.Email; WebUrl = src.WebUrl; Phone = src.Phone;
        }

        public Guid WorkPlaceId { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string Street { get; set; }
        public string PostalCode { get; set; }
        public string Email { get; set; }
        public string WebUrl { get; set; }
        public string Phone { get; set; }
    }

    public class Device
    {
        public Guid Id { get; set; }
        public string FriendlyName { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// Empty while no licence is applied to the device.
        /// </summary>
        public string LicenseCode { get; set; }
    }

    public class Country
    {
        public string ISOCode { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Sent with a person token and the user code to approve a waiting device, or with the new
    /// device token and no user code right after the device got its tokens.
    /// </summary>
    public class DeviceActivation
    {
        public string UserCode { get; set; }
        public Guid DeviceId { get; set; }
        public string MachineModel { get; set; }
        public string MachineName { get; set; }
        public string Culture { get; set; }
        public Guid WorkPlaceId { get; set; }
        public bool ApplyLicense { get; set; }
        public string LegacyLicense { get; set; }
    }
}
