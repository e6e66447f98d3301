/*
 * Basic user identity: id, name and email.
 */
using System;

namespace TORLERO.Core.DTO.Response;

public class BasicUserDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
}
