/*
 * Response flag telling whether an email already exists.
 */
namespace TORLERO.Core.DTO.Response;

public class LoginDecision
{
    public bool EmailExist { get; set; }
}
