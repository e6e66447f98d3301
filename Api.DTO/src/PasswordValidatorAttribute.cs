/*
 * Validates a password for data annotations by checking its rules in a fixed order. Only the
 * message for the first rule the value breaks is reported, and the later checks are skipped.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace Api.DTO;

public class PasswordValidatorAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        // A null value survives this cast and is then caught by the length check below.
        string input = (string)value;
        string message = "";

        // A null or empty value, or one under six characters, fails here before any
        // character-class test runs.
        if (string.IsNullOrEmpty(input) || input.Length < 6)
        {
            message =
                "Password must be at least 6 characters long and must contain an uppercase letter, a number, a special character";
        }
        else if (!new Regex(".*[A-Z]").IsMatch(input))
        {
            message =
                "Password must contain an uppercase letter, a number, a special character and must be at least 6 characters long";
        }
        else if (!new Regex(".*[0-9]").IsMatch(input))
        {
            message =
                "Password must contain a number, an uppercase letter, a special character and must be at least 6 characters long";
        }
        else if (!new Regex(@".*[!@#\$%\^&\*]").IsMatch(input))
        {
            message =
                "Password must contain a special character, a number, an uppercase letter and must be at least 6 characters long";
        }
        else if (!new Regex(".*[a-z]").IsMatch(input))
        {
            message =
                "Password must contain both uppercase and lowercase letters, a special character, a number and must be at least 6 characters long";
        }

        // An empty message means every check passed.
        if (!string.IsNullOrEmpty(message))
        {
            return new ValidationResult(message);
        }

        return ValidationResult.Success;
    }
}
