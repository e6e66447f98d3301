/*
 * Error body with an optional message, which the parameterless constructor leaves null.
 */
namespace Api.DTO.Response
{
	public class ErrorResponse
	{
        public string? Message { get; set; }

        public ErrorResponse()
		{
		}

		public ErrorResponse(string msg)
		{
			this.Message = msg;
		}
	}
}
