/*
 * Wraps a single string property named ticket, in lowercase.
 */
namespace com.welvelor.JSON
{
  public  class TicketJSON
    {
        public string ticket { get; set; }

    }
}
