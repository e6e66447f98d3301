using SQLite;

namespace MyDay
{
    [Table("ToDo")]
    public class ToDo
    {
        public ToDo(int id, string text, string userId)
        {
            Id = id;
            Text = text;       //an integer shows an incrementing count, a string shows a description of the item, how many reps, etc, it could be used as a habit list. 
            Date = $"{DateTime.Now.Day}/{DateTime.Now.Month}/{DateTime.Now.Year}";
            Done = false;   //completed or not
            UserId = userId;
        }

        public ToDo()
        {
        }

        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }

        [MaxLength(120)]
        public string Text { get; set; } = string.Empty;

        public string Date { get; set; }
        public bool Done { get; set; }

        public string UserId { get; set; } = string.Empty;
    }
}
