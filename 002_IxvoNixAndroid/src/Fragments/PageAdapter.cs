using System.Collections.Generic;
using Android.Support.V4.App;
using Java.Lang;

namespace IxvoNix.Android.Fragments
{
    /// <summary>
    /// Pages of the main screen's ViewPager, each fragment with its tab title, in the order they
    /// were added.
    /// </summary>
    public class PageAdapter : FragmentPagerAdapter
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private readonly List<string> _titles = new List<string>();

        public PageAdapter(FragmentManager fragmentManager) : base(fragmentManager)
        {
        }

        public void AddFragment(Fragment fragment, string title)
        {
            _fragments.Add(fragment);
            _titles.Add(title);
        }

        public override int Count => _fragments.Count;

        public override Fragment GetItem(int position) => _fragments[position];

        public override ICharSequence GetPageTitleFormatted(int position) => new String(_titles[position]);
    }
}
