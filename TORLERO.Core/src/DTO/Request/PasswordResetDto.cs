/*
 * Password reset request carrying a required, well-formed email.
 */
using System.ComponentModel.DataAnnotations;

namespace TORLERO.Core.DTO.Request;

public class PasswordResetDto
{
    [Required]
    [EmailAddress]
    public string Email { get; set; } = null!;
}
