/// <summary>
/// Carries an error's message text, its type label and a numeric code.
/// </summary>
public class ErrorMessages 
{
      public ErrorMessages(){}
      public string message { get; set; }
      public string type { get; set; }

      public int code { get; set; }
 
}
