using Container.StaticData;

namespace TalraRex
{
    /// <summary>
    /// Static settings object that takes its interface texts from whatever ITexts is passed in.
    /// </summary>
    internal class TalraRexStaticData : StaticData
    {
        public TalraRexStaticData(ITexts texts) : base(texts) { }
    }
}
