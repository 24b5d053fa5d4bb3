/*
 * Holds a problem and its answer, read through get-only properties over public fields.
 */
namespace Voyage
{
    public class FlashCard
    {
        public string problem;
        public string answer;

        public string Problem
        {
            get { return problem; }
        }

        public string Answer
        {
            get { return answer; }
        }
    }
}
