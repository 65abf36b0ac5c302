// Stand-in for S22.Imap's SearchCondition: only Unseen, which ReadMailService calls, as a MailKit query.
using MailKit.Search;

namespace S22.Imap
{
    public class SearchCondition
    {
        internal SearchQuery Query { get; private set; }

        public static SearchCondition Unseen()
        {
            return new SearchCondition { Query = SearchQuery.NotSeen };
        }
    }
}
