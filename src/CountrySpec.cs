public class CountrySpec
{
	public string aCountryCode { get; internal set; }
	public int aIngameCode { get; internal set; } // 국기 아이콘 이름
}
