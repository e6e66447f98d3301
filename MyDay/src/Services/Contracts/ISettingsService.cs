/*
 * Settable DateTime points marking where each part of the day begins, from morning through
 * midnight.
 */
namespace MyDay.Services.Contracts;

public interface ISettingsService
{
    DateTime DaytimeMorningBegin { get; set; }
    DateTime DaytimeAfternoonBegin { get; set; }
    DateTime DaytimeEveningBegin { get; set; }
    DateTime DaytimeNightBegin { get; set; }
    DateTime DaytimeMidnightBegin { get; set; }
}
