/*
 * Three priority levels; with no explicit values, Low is 0, Medium 1 and High 2.
 */
namespace Database.Enums;

public enum TaskPriority
{
    Low, Medium, High
}
