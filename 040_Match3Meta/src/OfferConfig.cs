/*
 * Yuzu-serializable offer data: an article and a price, each given as Resources plus a gold
 * amount, together with an unlocking level, a widget name and a Char string.
 */
using Match3.Game;
using Yuzu;

namespace Match3.Meta
{
    public class OfferConfig
    {
        [YuzuMember]
        public Resources Article;
        [YuzuMember]
        public int ArticleGold;
        [YuzuMember]
        public Resources Price;
        [YuzuMember]
        public int PriceGold;
        [YuzuMember]
        public int UnlockingLevel;
        [YuzuMember]
        public string WidgetName;
        [YuzuMember]
        public string Char;
    }
}
