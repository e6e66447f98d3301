/*
 * Signup request with name, email, password and its confirmation, all required.
 */
using System.ComponentModel.DataAnnotations;
using TORLERO.Core.Attributes;

namespace TORLERO.Core.DTO.Request;

public class SignupDto
{
    [Required]
    public string Name { get; set; }
    [Required]
    [EmailAddress]
    public string Email { get; set; }
    
    /// <summary>
    /// Compare sits on Password, so a mismatch with ConfirmPassword is reported against Password.
    /// </summary>
    [Required]
    [PasswordValidator]
    [Compare("ConfirmPassword")]
    public string Password { get; set; }
    
    
    [Required]
    public string ConfirmPassword { get; set; }
}
