/*
 * A request to set a new password: validation requires a well-formed email, a new password
 * accepted by PasswordValidator, and a confirmation equal to it.
 */
using System.ComponentModel.DataAnnotations;

namespace Api.DTO.Requests;

public record ConfirmPasswordChangeRequest
{
    [Required]
    [EmailAddress]
    public string Email { get; set; } = null!;

    [Required]
    [PasswordValidator]
    public string NewPassword { get; set; } = null!;

    [Required]
    [Compare(nameof(NewPassword))]
    public string NewPasswordConfirmed { get; set; } = null!;
}
