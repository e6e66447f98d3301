/*
 * A record of optional device and platform details, where any property may be null.
 */
namespace Api.DTO.Requests;

public record ClientInfoDto
{
    public string? DeviceManufacturer { get; set; }
    public string? DeviceModel { get; set; }
    public string? DeviceName { get; set; }
    public string? PlatformOS { get; set; }
    public string? PlatformVersion { get; set; }
}
