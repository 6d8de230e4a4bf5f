/// <summary>
/// The flag a LanguageButton stands for; LanguageButton maps each one to a language code (AR is
/// Argentine Spanish, AE is Arabic).
/// </summary>
public enum Language
{
	US,
	GB,
	DE,
	JP,
	NL,
	KR,
	DK,
	FI,
	SE,
	NO,
	FR,
	PL,
	IT,
	CZ,
	HU,
	ES,
	AR,
	CN,
	RU,
	UK,
	RO,
	TR,
	AE,
	HR
}
