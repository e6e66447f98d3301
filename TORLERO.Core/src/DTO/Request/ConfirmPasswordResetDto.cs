/*
 * Password reset confirmation with email, code and new password; NewPasswordConfirmed must equal
 * NewPassword.
 */
using System.ComponentModel.DataAnnotations;

namespace TORLERO.Core.DTO.Request;

public class ConfirmPasswordResetDto
{
    [Required]
    [EmailAddress]
    public string Email { get; set; }
    
    [Required]
    public string Code { get; set; }
    
    [Required]
    public string NewPassword { get; set; }
    
    [Required]  
    [Compare(nameof(NewPassword))]
    public string NewPasswordConfirmed { get; set; }
}
