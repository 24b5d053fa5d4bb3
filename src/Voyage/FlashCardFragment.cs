/*
 * Shows one profile data entry as a plain-text card. The factory converts the entry's tagged Value
 * to text once and stores it in the arguments under Content. OnCreateView only reads that string
 * back into the description view, falling back to an empty string.
 */
using System;
using System.Text;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.welvelor.data;

namespace Voyage
{
    public class FlashCardFragment : Android.Support.V4.App.Fragment
    {
        public FlashCardFragment()
        {
        }

        public static FlashCardFragment newInstance(CountryProfileData countryProfileData)
        {
            FlashCardFragment fragment = new FlashCardFragment();

            Bundle args = new Bundle();

            string content = CleanContent(countryProfileData.Value);
            args.PutString("Content", content);
            fragment.Arguments = args;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            string content = Arguments.GetString("Content", "");
            var view = inflater.Inflate(Resource.Layout.CountryGuideCard, container, false);

            TextView description = (TextView)view.FindViewById(Resource.Id.description);
            description.Text = content;

            return view;
        }

        private static string CleanContent(string input)
        {
            // Each tag is removed by literal replacement, and paragraph and list-item ends become
            // blank lines. For example, "<p>A</p><ul><li>B</li></ul>" becomes
            // "A\r\n\r\nB\r\n\r\n". Any other tag passes through unchanged.
            string output = input.Replace("<p>", "");
            output = output.Replace("</p>", "\r\n\r\n");
            output = output.Replace("<ul>", "");
            output = output.Replace("</ul>", "");
            output = output.Replace("<li>", "");
            output = output.Replace("</li>", "\r\n\r\n");
            output = output.Replace("<span lang=\"EN - US\">", "");
            output = output.Replace("</span>", "");

            return output;
        }
    }
}
