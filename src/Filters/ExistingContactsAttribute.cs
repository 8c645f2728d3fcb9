/*
 * Rejects a CustomerContact that would duplicate a stored contact, returning the first rule it
 * breaks: both names missing, a company-phone-name match, a reused phone number, or a reused
 * email.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Filters
{
    public class ExistingContactsAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                // The validated value must be a CustomerContact, so the attribute belongs where
                // the object being validated is the contact itself; anything else throws
                // InvalidCastException.
                var customerContact = (CustomerContact)value;
                // Each Any below runs as a separate check against this source.
                IQueryable<CustomerContact> query = _odataRepo.CustomerContacts().AsQueryable();

                //In any case if we endup with FirstName and lastname both empty as its custom we cannot rely on that so reject any such requests.
                if (string.IsNullOrEmpty(customerContact.ContactFirstName) && string.IsNullOrEmpty(customerContact.ContactLastName))
                {
                    // Only both names empty fails; a single name passes, and so does a
                    // whitespace-only name.
                    return new ValidationResult("Combination of Customer First Name and Customer Last Name cannot be empty.");
                }

                //Check all the combinations to see if there is a match.
                if (query.Any(i => i.CompanyName == customerContact.CompanyName && (i.ContactFirstName == customerContact.ContactFirstName || i.ContactLastName == customerContact.ContactLastName) && i.PhoneNumber == customerContact.PhoneNumber))
                {
                    // Reached when company and phone match and either name matches, e.g. stored
                    // Acme/Ann/Lee/555 against new Acme/Ann/Ray/555.
                    return new ValidationResult($"Customer {customerContact.ContactFirstName} {customerContact.ContactLastName} with company {customerContact.CompanyName} and phone number {customerContact.PhoneNumber} already exist.");
                }

                // Empty phone numbers skip this check, so many contacts can have no phone.
                if (!string.IsNullOrEmpty(customerContact.PhoneNumber) && query.Any(i => i.PhoneNumber == customerContact.PhoneNumber))
                {
                    return new ValidationResult($"Phone Number {customerContact.PhoneNumber} already exist");
                }

                if (!string.IsNullOrEmpty(customerContact.Email) && query.Any(i => i.Email == customerContact.Email))
                {
                    return new ValidationResult($"Email ID {customerContact.Email} already exist");
                }
            }
            catch (Exception )
            {
                throw;
            }

            // Reached only when no rule returned first.
            return ValidationResult.Success;
        }

        private readonly IOdataRepository _odataRepo = new OdataRepository();
    }
}
