/*
 * Login request: the email must be well-formed and the password must pass
 * PasswordValidatorAttribute.
 */
using System.ComponentModel.DataAnnotations;
using TORLERO.Core.Attributes;

namespace TORLERO.Core.DTO.Request;

public class LoginDto
{
    [Required]
    [EmailAddress]
    public string Email { get; set; } = null!;
    
    [Required]
    [PasswordValidator]
    public string Password { get; set; } = null!;
}
