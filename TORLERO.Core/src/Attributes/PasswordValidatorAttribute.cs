/*
 * Checks a password for DataAnnotations against five rules in order: length of at least 6, an
 * uppercase letter, a digit, a special character, then a lowercase letter. The first rule that
 * fails picks the one error message returned, and passing all five gives ValidationResult.Success.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection.Metadata;
using System.Text.RegularExpressions;

namespace TORLERO.Core.Attributes;

public class PasswordValidatorAttribute : ValidationAttribute
{
    public PasswordValidatorAttribute()
    {

    }

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        // A null value casts to null and is caught by the length check below, which gives the
        // length message.
        var password = (string)value;
        var errorMessage = "";
        
        if (string.IsNullOrEmpty(password) || password.Length < 6)
        {
            errorMessage =
                "Password must be at least 6 characters long and must contain an uppercase letter, a number, a special character";
        }
        else if(!new Regex(".*[A-Z]").IsMatch(password))
        {
            errorMessage =
                "Password must contain an uppercase letter, a number, a special character and must be at least 6 characters long";
        }
        else if(!new Regex(".*[0-9]").IsMatch(password))
        {
            errorMessage =
                "Password must contain a number, an uppercase letter, a special character and must be at least 6 characters long";
        }
        else if(!new Regex(".*[!@#\\$%\\^&\\*]").IsMatch(password))
        {
            // Reached only when an uppercase letter and a digit are present. The special set is
            // exactly ! @ # $ % ^ & *, so "Abc123-" fails here.
            errorMessage =
                "Password must contain a special character, a number, an uppercase letter and must be at least 6 characters long";
        }
        else if(!new Regex(".*[a-z]").IsMatch(password))
        {
            // Lowercase is checked last, so "ABC12!" passes the first four rules and fails only
            // here.
            errorMessage =
                "Password must contain both uppercase and lowercase letters, a special character, a number and must be at least 6 characters long";
        }
        
        if (!string.IsNullOrEmpty(errorMessage))
        {
            return new ValidationResult(errorMessage);
        }

        return ValidationResult.Success;
    }
}
