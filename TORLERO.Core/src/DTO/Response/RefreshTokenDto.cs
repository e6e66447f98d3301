/*
 * Refresh token record with its id and plain token string.
 */
using System;

namespace TORLERO.Core.DTO.Response;

public class RefreshTokenDto
{
    public Guid Id { get; set; }
    public string PlainToken { get; set; }
}
