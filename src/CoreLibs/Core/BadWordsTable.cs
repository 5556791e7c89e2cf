/*
 * Censors text against per-language word tables held in one shared instance. The constructor
 * builds a set of name characters and splits each tab-separated list into a trimmed List. The
 * public checks then pick the Dutch or English tables from Language.GetCurLanguage() on every
 * call. Sanitize runs the whole-word table, then the substring table, then the English pair again
 * for any language other than GB. Last, it strips every non-name character and tests the result
 * against the flat table, blanking the whole text on a hit. Matches are replaced in place by
 * underscores of equal length, and HasBadWords and HasBadwordsWhenFlattened only report whether
 * that replacement changed anything.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CoreLibs.Core
{
    public class BadWordsTable
    {
        /// <summary>
        /// Set of characters that count as part of a word: the keys come from m_strNameCharacters
        /// and every value is true. Sanitize_engine uses it as the word-boundary test for
        /// whole-word entries, and HasBadwordsWhenFlattened keeps only these characters.
        /// Underscores, spaces and punctuation are not in it.
        /// </summary>
        private Dictionary<char, bool> m_dicNameCharacters = null;

		/// <summary>
		/// The one shared object, set by the first constructor call and returned by Instance(); it
		/// stays null until then.
		/// </summary>
		private static BadWordsTable s_instance = null;
		
		
		/// <summary>
		/// Tab-separated entries. InitBadWordsTable splits on tabs, so the trailing tab leaves an
		/// empty last piece that SanitizeBadWordsTable drops. This table is only searched against
		/// flattened text, through SanitizeAsPartOfFlat.
		/// </summary>
		private static string m_strBadWords_censorable_as_part_of_flat_EN =
			"4r5e	50 yard cunt punt	5h1t	5hit	a_s_s	a2m	a55	adult	anal impaler	anal leakage	" +
			"anilingus	ar5e	arrse	arsehole	ass fuck	assfucker	ass-fucker	assfukka	asshole	ass-hole	" +
			"assholes	assmucus	assmunch	asswhole	autoerotic	b!tch	b00bs	b17ch	b1tch	ballbag	" +
			"ballsack	bang (one's) box	bangbros	bareback	bastard	beastial	beastiality	beef curtain	" +
			"bellend	bestial	bestiality	bi+ch	biatch	bimbos	birdlock	bitch tit	bitcher	bitchers	" +
			"bitches	bitchin	bitching	bloody	blow job	blow me	blow mud	blowjob	blowjobs	blue waffle	" +
			"blumpkin	boiolas	bollock	bollok	boob	boobs	booobs	boooobs	booooobs	booooooobs	" +
			"buceta	bunny fucker	bust a load	busty	butt fuck	butthole	buttmuch	buttplug	c0ck	" +
			"c0cksucker	carpet muncher	carpetmuncher	cawk	chink	choade	chota bags	cl1t	clit	" +
			"clit licker	clitoris	clits	clitty litter	clusterfuck	cnut	cock	cock pocket	cock snot	" +
			"cockface	cockhead	cockmunch	cockmuncher	cocks	cocksuck	cocksucked	cocksucker	" +
			"cock-sucker	cocksucking	cocksucks	cocksuka	cocksukka	cokmuncher	coksucka	" +
			"cop some wood	cornhole	corp whore	cox	cum chugger	cum dumpster	cum freak	cum guzzler	" +
			"cumdump	cummer	cumming	cums	cumshot	cunilingus	cunillingus	cunnilingus	cunt	" +
			"cunt hair	cuntbag	cuntlick	cuntlicker	cuntlicking	cunts	cuntsicle	cunt-struck	cut rope	" +
			"cyalis	cyberfuc	cyberfuck	cyberfucked	cyberfucker	cyberfuckers	cyberfucking	d1ck	damn	" +
			"dick	dick hole	dick shy	dickhead	dildos	dink	dinks	dirsa	dirty Sanchez	dlck	dog-fucker	" +
			"doggie style	doggiestyle	doggin	dogging	donkeyribber	doosh	duche	dyke	eat a dick	" +
			"eat hair pie	ejaculate	ejaculated	ejaculates	ejaculating	ejaculatings	ejaculation	" +
			"ejakulate	erotic	f u c k	f u c k e r	f_u_c_k	f4nny	facial	fagging	faggitt	faggot	faggs	" +
			"fagot	fagots	fanny	fannyflaps	fannyfucker	fanyy	fatass	fcuk	fcuker	fcuking	feck	fecker	" +
			"felching	fellate	fellatio	fingerfuck	fingerfucked	fingerfucker	fingerfuckers	fingerfucking	" +
			"fingerfucks	fist fuck	fistfuck	fistfucked	fistfucker	fistfuckers	fistfucking	fistfuckings	" +
			"fistfucks	flange	flog the log	fooker	fuck hole	fuck puppet	fuck trophy	fuck yo mama	fuck	" +
			"fucka	fuck-ass	fuck-bitch	fucked	fucker	fuckers	fuckhead	fuckheads	fuckin	fucking	" +
			"fuckings	fuckingshitmotherfucker	fuckme	fuckmeat	fucks	fucktoy	fuckwhit	fuckwit	" +
			"fudge packer	fudgepacker	fukker	fukkin	fuks	fukwhit	fukwit	fux	fux0r	gangbang	" +
			"gang-bang	gangbanged	gangbangs	gassy ass	gaylord	gaysex	goatse	god damn	god-dam	goddamn	" +
			"goddamned	god-damned	ham flap	hardcoresex	hoar	hoare	hoer	homo	homoerotic	horniest	" +
			"horny	hotsex	how to kill	how to murdep	jackoff	jack-off	jerk	jerk-off 	jism	jiz	jizm	jizz	kawk	" +
			"kinky Jesus	knob end	knobead	knobed	knobend	knobend	knobhead	knobjocky	knobjokey	kock	" +
			"kondum	kondums	kum	kummer	kumming	kums	kunilingus	kwif	l3i+ch	l3itch	labia	lmao	" +
			"lmfao	lmfao	lusting	m0f0	m0fo	m45terbate	ma5terb8	ma5terbate	mafugly	masochist	" +
			"masterb8	masterbat*	masterbat3	masterbate	master-bate	masterbation	masterbations	masturbate	" +
			"mof0	mofo	mo-fo	mothafuck	mothafucka	mothafuckas	mothafuckaz	mothafucked	mothafucker	" +
			"mothafuckers	mothafuckin	mothafucking	mothafuckings	mothafucks	mother fucker	motherfuck	" +
			"motherfucked	motherfucker	motherfuckers	motherfuckin	motherfucking	motherfuckings	" +
			"motherfuckka	motherfucks	muff puff	mutha	muthafecker	muthafuckker	muther	mutherfucker	" +
			"n1gga	n1gger	nazi	need the dick	nigg3r	nigg4h	nigga	niggah	niggas	niggaz	nigger	niggers	" +
			"nob jokey	nobhead	nobjocky	nobjokey	numbnuts	nut butter	nutsack	omg	orgasim	orgasims	orgasm	" +
			"orgasms	p0rn	pecker	penis	penisfucker	phonesex	phuck	phuk	phuked	phuking	phukked	phukking	" +
			"phuks	phuq	pigfucker	pimpis	pissers	pisses	pissflaps	pissing	pissoff	porn	porno	pornography	" +
			"pornos	prick	pricks	pussies	pussy	pussy fart	pussy palace	pussys	queaf	queer	rectum	" +
			"retard	rimjaw	rimming	s hit	s.o.b.	s_h_i_t	sadism	sadist	sandbar	sausage queen	schlong	" +
			"screwing	scroat	scrote	scrotum	semen	sex	sh!+	sh!t	sh1t	shag	shagger	shaggin	shagging	" +
			"shemale	shi+	shit fucker	shitdick	shitey	shitfuck	shitfull	shithead	shiting	shitings	" +
			"shitter	shitters	shitting	shittings	shitty	skank	slope	slut	slut bucket	sluts	smegma	" +
			"son-of-a-bitch	sonofabitch	sonofagun	spunk	t1tt1e5	t1tties	teez	testical	testicle	" +
			"tit wank	titfuck	tittie5	tittiefucker	titties	tittyfuck	tittywank	titwank	tosser	turd	tw4t	" +
			"twathead	twatty	twunt	twunter	v14gra	v1gra	vagina	viagra	vulva	w00se	wank	wanker	wanky	" +
			"whoar	whore	willies	willy	wtf	xrated	xxx	";
			
		/// <summary>
		/// Entries matched anywhere, even in the middle of a longer word; every occurrence is
		/// replaced.
		/// </summary>
		private static string m_strBadWords_censorable_as_part_EN =
			"4r5e	50 yard cunt punt	5h1t	5hit	a_s_s	a2m	a55	adult	anal impaler	anal leakage	" +
			"anal leakage	anus	ar5e	arrse	arse	arsehole	ass fuck	assfucker	ass-fucker	assfukka	" +
			"asshole	ass-hole	assholes	assmucus	assmunch	asswhole	autoerotic	b!tch	b00bs	b17ch	" +
			"b1tch	ballbag	ballsack	bang (one's) box	bangbros	bareback	bareback	beastial	beastiality	" +
			"beef curtain	bellend	bestial	bestiality	bi+ch	biatch	bimbos	birdlock	bitch	bitch tit	" +
			"bitcher	bitchers	bitches	bitchin	bitching	bloody	blow job	blow me	blow mud	blowjob	" +
			"blowjobs	blue waffle	blumpkin	boiolas	bollock	bollok	boner	boob	boobs	booobs	boooobs	" +
			"booooobs	booooooobs	breasts	buceta	bugger	bunny fucker	bust a load	busty	butt fuck	" +
			"butthole	buttmuch	buttplug	c0ck	c0cksucker	carpet muncher	carpetmuncher	cawk	chink	" +
			"choade	chota bags	cl1t	clit	clit licker	clitoris	clits	clitty litter	clusterfuck	cnut	cock	" +
			"cock pocket	cock snot	cockface	cockhead	cockmunch	cockmuncher	cocks	cocksuck	cocksucked	" +
			"cocksucker	cock-sucker	cocksucking	cocksucks	cocksuka	cocksukka	cokmuncher	coksucka	coon	" +
			"cop some wood	cornhole	corp whore	cox	cum chugger	cum dumpster	cum freak	cum guzzler	" +
			"cumdump	cummer	cumming	cums	cumshot	cunilingus	cunillingus	cunnilingus	cunt	cunt hair	" +
			"cuntbag	cuntlick	cuntlicker	cuntlicking	cunts	cuntsicle	cunt-struck	cut rope	cyalis	" +
			"cyberfuc	cyberfuck	cyberfucked	cyberfucker	cyberfuckers	cyberfucking	d1ck	damn	dick	" +
			"dick hole	dick shy	dickhead	dildo	dildos	dink	dinks	dirsa	dirty Sanchez	dlck	dog-fucker	" +
			"doggie style	doggiestyle	doggin	dogging	donkeyribber	doosh	duche	dyke	eat a dick	" +
			"eat hair pie	ejaculate	ejaculated	ejaculates	ejaculating	ejaculatings	ejaculation	" +
			"ejakulate	erotic	f u c k	f u c k e r	f_u_c_k	f4nny	facial	fagging	faggitt	faggot	faggs	" +
			"fagot	fagots	fanny	fannyflaps	fannyfucker	fanyy	fatass	fcuk	fcuker	fcuking	feck	" +
			"fecker	felching	fellate	fellatio	fingerfuck	fingerfucked	fingerfucker	fingerfuckers	" +
			"fingerfucking	fingerfucks	fist fuck	fistfuck	fistfucked	fistfucker	fistfuckers	fistfucking	" +
			"fistfuckings	fistfucks	flange	flog the log	fook	fooker	fuck hole	fuck puppet	fuck trophy	" +
			"fuck yo mama	fuck	fucka	fuck-ass	fuck-bitch	fucked	fucker	fuckers	fuckhead	fuckheads	" +
			"fuckin	fucking	fuckings	fuckingshitmotherfucker	fuckme	fuckmeat	fucks	fucktoy	fuckwhit	fuckwit	" +
			"fudge packer	fudgepacker	fuk	fuker	fukker	fukkin	fuks	fukwhit	fukwit	fux	fux0r	gangbang	" +
			"gangbang	gang-bang	gangbanged	gangbangs	gassy ass	gaylord	gaysex	goatse	god damn	god-dam	" +
			"goddamn	goddamned	god-damned	ham flap	hardcoresex	heshe	hoar	hoare	hoer	homo	homoerotic	" +
			"hore	horniest	horny	hotsex	how to kill	how to murdep	jackoff	jack-off	jerk	jerk-off	jism	jiz	" +
			"jizm	jizz	kawk	kinky Jesus	knob end	knobead	knobed	knobend	knobend	knobhead	knobjocky	" +
			"knobjokey	kock	kondum	kondums	kum	kummer	kumming	kums	kunilingus	kwif	l3i+ch	l3itch	" +
			"labia	lmao	lmfao	lusting	m0f0	m0fo	m45terbate	ma5terb8	ma5terbate	mafugly	masochist	" +
			"masterb8	masterbat*	masterbat3	masterbate	master-bate	masterbation	masterbations	" +
			"masturbate	mof0	mofo	mo-fo	mothafuck	mothafucka	mothafuckas	mothafuckaz	mothafucked	" +
			"mothafucker	mothafuckers	mothafuckin	mothafucking	mothafuckings	mothafucks	mother fucker	" +
			"motherfuck	motherfucked	motherfucker	motherfuckers	motherfuckin	motherfucking	motherfuckings	" +
			"motherfuckka	motherfucks	muff puff	mutha	muthafecker	muthafuckker	muther	mutherfucker	" +
			"n1gga	n1gger	nazi	need the dick	nigg3r	nigg4h	nigga	niggah	niggas	niggaz	nigger	niggers	" +
			"nob jokey	nobhead	nobjocky	nobjokey	numbnuts	nut butter	nutsack	omg	orgasim	orgasims	" +
			"orgasm	orgasms	p0rn	pecker	penis	penisfucker	phonesex	phuck	phuk	phuked	phuking	phukked	" +
			"phukking	phuks	phuq	pigfucker	pimpis	piss	pissed	pisser	pissers	pisses	pissflaps	pissin	" +
			"pissing	pissoff	poop	porn	porno	pornography	pornos	prick	pricks	pussies	pussy	pussy fart	" +
			"pussy palace	pussys	queaf	queer	rectum	retard	rimjaw	rimming	s hit	s.o.b.	s_h_i_t	sadism	" +
			"sadist	sandbar	sausage queen	schlong	screwing	scroat	scrote	scrotum	semen	sex	sh!+	sh!t	" +
			"sh1t	shag	shagger	shaggin	shagging	shemale	shi+	shit	shit fucker	shitdick	shite	" +
			"shited	shitey	shitfuck	shitfull	shithead	shiting	shitings	shits	shitted	shitter	shitters	" +
			"shitting	shittings	shitty	skank	slope	slut	slut bucket	sluts	smegma	son-of-a-bitch	spac	" +
			"spunk	t1tt1e5	t1tties	teets	teez	testical	testicle	tit wank	titfuck	titt	tittie5	tittiefucker	" +
			"titties	tittyfuck	tittywank	titwank	tosser	turd	tw4t	twat	twathead	twatty	twunt	twunter	" +
			"v14gra	v1gra	vagina	viagra	vulva	w00se	wank	wanker	wanky	" +
			"whoar	whore	willies	willy	wtf	xrated	xxx";
			
		/// <summary>
		/// Entries replaced only when standing alone. Sanitize_engine skips a hit that has a name
		/// character directly before or after it, so these short entries don't blank out parts of
		/// longer, harmless words.
		/// </summary>
		private static string m_strBadWords_only_censorable_in_full_EN =
			"anal	arse	ass	bum	butt	cipa	cok	cum	fag	fags	god	hell	jap	knob	LEN	lust	muff	nob	" +
			"pawn	pron	pube	pusse	pussi	smut	snatch	tit	tits	wang";
			
		/// <summary>
		/// Dutch counterparts of the three English lists above, with the same matching rules; the
		/// getters choose them only when the current language is NL.
		/// </summary>
		private static string m_strBadWords_censorable_as_part_of_flat_NL =
			"kloot	scheit	kutwijf	rotkind	kankerhoer	hoer	slet	fuck	lamer	asshole	" +
			"bitch	slut	mongool	flikker	kloot	debiel	tering	pooier	homo	mafkees	debiel	schele	" +
			"wijf	droplul	hondenlul	leipo	kloten	kwelgeest	anaal	zaadcel	gnoom	misbaksel	" +
			"minkukel	drol	wrat	neuk	piemel	tampon	dildo	spleet	oelewapper	anus	erectie	billen	" +
			"condoom	clitoris	halve zool	halve gare	kanker	zeik	stront	arrogante hufter	hufter	" +
			"sukkel	moord	verkracht	verdomme	godverdomme	zanik	duivel	ashole	nicht	dombo	dommert	" +
			"tifus	weirdo	creep	tifus	poep	vagina	gvd";
			
		private static string m_strBadWords_censorable_as_part_NL =
			"lul	kloot	scheit	kut	kutwijf	rotkind	kankerhoer	hoer	slet	fuck	lamer	asshole	" +
			"bitch	slut	mongool	flikker	penis	kloot	debiel	tering	pooier	homo	mafkees	debiel	trut	" +
			"schele	wijf	droplul	hondenlul	leipo	kloten	kwelgeest	anaal	zaadcel	melaats	gnoom	" +
			"mietje	misbaksel	minkukel	larf	geil	drol	wrat	gezwel	naad	neuk	piemel	tampon	tepel	dildo	" +
			"spleet	oelewapper	anus	erectie	billen	condoom	clitoris	halve zool	halve gare	kanker	" +
			"zeik	stront	arrogante hufter	hufter	sukkel	moord	verkracht	hekel	verdomme	godverdomme	" +
			"zanik	duivel	ashole	nicht	dombo	dommert	tifus	weirdo	creep	tifus	poep	vagina	gvd";


		private static string m_strBadWords_only_censorable_in_full_NL =
			"zak	eikel	pis	kneus	kop	gek	reet	bek	pus	pik	tiet	luis	bef	braak	nerd	kont	stom	haat	" +
			"stront	zak	hater	sukkel	lijer	leier	rot	kak";


		/// <summary>
		/// Parsed lists filled by InitializeBadWordsTables; a rejected second instance keeps these
		/// initial empty lists.
		/// </summary>
		List<string> m_arBadWordsTable_censorable_as_part_of_flat_EN = new List<string>();
		List<string> m_arBadWordsTable_censorable_as_part_EN = new List<string>();
		List<string> m_arBadWordsTable_only_censorable_in_full_EN = new List<string>();
		
		List<string> m_arBadWordsTable_censorable_as_part_of_flat_NL = new List<string>();
		List<string> m_arBadWordsTable_censorable_as_part_NL = new List<string>();
		List<string> m_arBadWordsTable_only_censorable_in_full_NL = new List<string>();

		/// <summary>
		/// Digits, ASCII letters, the apostrophe and the accented Latin-1 letters; the constructor
		/// loads them into m_dicNameCharacters.
		/// </summary>
		private string m_strNameCharacters = @"0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ'abcdefghijklmnopqrstuvwxyzÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿ";
		
		
		public BadWordsTable()
        {
            // Only the first constructed object registers and gets filled. A later one logs and
            // returns early, keeping m_dicNameCharacters null and its tables empty, so callers
            // should go through Instance().
            if (s_instance != null)
            {
                Debug.LogError("Language should be singleton!");
                return;
            }
            s_instance = this;

            if (m_dicNameCharacters == null)
            {
                m_dicNameCharacters = new Dictionary<char, bool>();
                FillDictionaryFromString(m_dicNameCharacters, m_strNameCharacters);
            }
			InitializeBadWordsTables();
		}
		
		
		/// <summary>
		/// Returns null until a BadWordsTable has been constructed.
		/// </summary>
		public static BadWordsTable Instance()
    	{
    		return s_instance;
    	}


		/// <summary>
		/// True once any BadWordsTable constructor has run far enough to register itself.
		/// </summary>
		public static bool IsInitialized()
		{
			return s_instance != null;
		}


		private void FillDictionaryFromString(Dictionary<char, bool> dic, string str)
        {
            char[] chars = str.ToCharArray();
            FillDictionaryFromArray(dic, chars);
        }


        private void FillDictionaryFromArray(Dictionary<char, bool> dic, char[] ar)
        {
            for (int i = 0; i < ar.Length; i++)
            {
                // Indexer assignment, unlike Add, doesn't throw on a repeated character, so
                // duplicates in the source string are harmless.
                dic[ar[i]] = true;
            }
        }
		
		
		
		/// <summary>
		/// Parses all six lists once. The language getters only choose among these results, so a
		/// change of language needs no rebuild.
		/// </summary>
		private void InitializeBadWordsTables()
		{
			m_arBadWordsTable_censorable_as_part_of_flat_EN = InitBadWordsTable(m_strBadWords_censorable_as_part_of_flat_EN);
			m_arBadWordsTable_censorable_as_part_EN = InitBadWordsTable(m_strBadWords_censorable_as_part_EN);
			m_arBadWordsTable_only_censorable_in_full_EN = InitBadWordsTable(m_strBadWords_only_censorable_in_full_EN);
			
			m_arBadWordsTable_censorable_as_part_of_flat_NL = InitBadWordsTable(m_strBadWords_censorable_as_part_of_flat_NL);
			m_arBadWordsTable_censorable_as_part_NL = InitBadWordsTable(m_strBadWords_censorable_as_part_NL);
			m_arBadWordsTable_only_censorable_in_full_NL = InitBadWordsTable(m_strBadWords_only_censorable_in_full_NL);
		}
		
		
		private List<string> InitBadWordsTable(string strBadWords)
		{
			// separate words from bad words list
			List<string> arBadWordsTable = new List<string>();
			// Newline-separated pieces are rejoined with the string StringUtils builds from code 9
			// (tab), so newlines act as separators just as tabs do. The shown lists contain no
			// newlines, so for them this step leaves the text as it was.
			string strBadWords2 = string.Join(StringUtils.stringFromCharCode(9), strBadWords.Split('\n'));
			// Example: "a\tb c\t" gives "a", "b c" and an empty last piece; a space inside an
			// entry is kept, so such entries match only text containing that space.
			string[] arWords = strBadWords2.Split('\t');
			arBadWordsTable = StringUtils.StringListFromStringArray(arWords);
			arBadWordsTable = SanitizeBadWordsTable(arBadWordsTable);
			return arBadWordsTable;
		}
		
		
		private List<string> SanitizeBadWordsTable(List<string> arBadWordsTable)
		{
			string strEntry = string.Empty;
			// Walks backwards so that RemoveAt never shifts an entry still to be visited; the loop
			// stops at index 1, so the first entry stays as split.
			for (int i = arBadWordsTable.Count - 1; i > 0; --i)
			{
				strEntry = arBadWordsTable[i];
				// Only trailing spaces are cut; a leading space stays part of the entry. Example:
				// "abc  " becomes "abc", and a piece that is empty or all spaces ends up empty and
				// is removed.
				while (strEntry.Length > 0 && strEntry.Substring(strEntry.Length-1, 1) == " ")
				{
					strEntry = strEntry.Substring(0, strEntry.Length-1);
				}
				if (strEntry == string.Empty)
				{
					arBadWordsTable.RemoveAt(i);
				}
				else
				{
					arBadWordsTable[i] = strEntry;
				}
			}
			return arBadWordsTable;
		}
		
		/// <summary>
		/// Returns the Dutch table for NL and the English one for every other code. The language is
		/// read on each call, so results follow a language change at once.
		/// </summary>
		private List<string> GetBadWordsTable_censorable_as_part_of_flat()
		{
			List<string> arBadWordsTable = m_arBadWordsTable_censorable_as_part_of_flat_EN;
			Language.LanguageCode lc = Language.GetCurLanguage();
			switch (lc)
			{
				case Language.LanguageCode.NL: arBadWordsTable = m_arBadWordsTable_censorable_as_part_of_flat_NL; break;
				default: arBadWordsTable = m_arBadWordsTable_censorable_as_part_of_flat_EN; break;
			}
			return arBadWordsTable;
		}
		
		/// <summary>
		/// Same NL-or-English choice, for the substring table.
		/// </summary>
		private List<string> GetBadWordsTable_censorable_as_part()
		{
			List<string> arBadWordsTable = m_arBadWordsTable_censorable_as_part_EN;
			Language.LanguageCode lc = Language.GetCurLanguage();
			switch (lc)
			{
				case Language.LanguageCode.NL: arBadWordsTable = m_arBadWordsTable_censorable_as_part_NL; break;
				default: arBadWordsTable = m_arBadWordsTable_censorable_as_part_EN; break;
			}
			return arBadWordsTable;
		}
		
		/// <summary>
		/// Same NL-or-English choice, for the whole-word table.
		/// </summary>
		private List<string> GetBadWordsTable_only_censorable_in_full()
		{
			List<string> arBadWordsTable = m_arBadWordsTable_only_censorable_in_full_EN;
			Language.LanguageCode lc = Language.GetCurLanguage();
			switch (lc)
			{
				case Language.LanguageCode.NL: arBadWordsTable = m_arBadWordsTable_only_censorable_in_full_NL; break;
				default: arBadWordsTable = m_arBadWordsTable_only_censorable_in_full_EN; break;
			}
			return arBadWordsTable;
		}
		
		
		public bool HasBadWords(string str)
		{
			string str2 = Sanitize(str);
			// Any difference from the input counts as a hit, whether it comes from underscores
			// written in place or from the "___" that Sanitize returns.
			return (str2 != str);
		}
		
		
		public bool HasBadwordsWhenFlattened(string str)
		{
			string strFlattened = string.Empty;
			int nLength = str.Length;
			string strChar = string.Empty;
			for (int i = 0; i < nLength; ++i)
			{
				// Copies one character at a time and keeps its case, because Sanitize_engine
				// lowercases its own copy for matching.
				strChar = str.Substring(i, 1);
				if (m_dicNameCharacters.ContainsKey(strChar[0]))
				{
					strFlattened += strChar;
				}
			}
			// Underscores from earlier censoring are not name characters, so they vanish here
			// along with spaces and punctuation. Example: "w.t.f" flattens to "wtf", which the
			// English flat list holds, so the result differs and this returns true.
			string str2 = SanitizeAsPartOfFlat(strFlattened);
			return (str2 != strFlattened);
		}
		
		
		public string Sanitize(string str)
		{
			string strSanitized = str;
			List<string> table1 = GetBadWordsTable_censorable_as_part();
			List<string> table2 = GetBadWordsTable_only_censorable_in_full();
			
			// The whole-word pass runs first so its boundary test sees the real neighbours.
			// Underscores left by the substring pass are not name characters, so a whole-word
			// entry touching them would afterwards count as standing alone.
			strSanitized = Sanitize_engine(table2, strSanitized, false);
			strSanitized = Sanitize_engine(table1, strSanitized, true);
			
			// For any code other than GB the English pair also runs, so Dutch text is checked
			// against both languages.
			if (Language.GetCurLanguage() != Language.LanguageCode.GB)
			{
				// always check for English words regardless of language
				strSanitized = Sanitize_engine(m_arBadWordsTable_only_censorable_in_full_EN, strSanitized, false);
				strSanitized = Sanitize_engine(m_arBadWordsTable_censorable_as_part_EN, strSanitized, true);
			}
			// The flattened test runs on the already-censored text. Positions in the flattened
			// string don't line up with the input, so a hit replaces the whole result with three
			// underscores instead of censoring in place.
			if (HasBadwordsWhenFlattened(strSanitized))
			{
				strSanitized = "___";
			}
			return strSanitized;
		}
		
		
		public string SanitizeAsPartOfFlat(string strFlattened)
		{
			string strSanitized = strFlattened;
			List<string> table = GetBadWordsTable_censorable_as_part_of_flat();
			// Every entry in the flat tables is matched as a part, so no boundary test applies
			// here.
			strSanitized = Sanitize_engine(table, strSanitized, true);
			
			if (Language.GetCurLanguage() != Language.LanguageCode.GB)
			{
				// always check for English words regardless of language
				strSanitized = Sanitize_engine(m_arBadWordsTable_censorable_as_part_of_flat_EN, strSanitized, true);
			}
			return strSanitized;
		}
		
		
		/// <summary>
		/// Replaces each occurrence of each entry, compared in lowercase, with as many underscores
		/// as the entry has characters. The length of the text never changes, so indices found in
		/// one copy stay valid in the other.
		/// </summary>
		public string Sanitize_engine(List<string> arBadWordsTable, string str, bool bCensorAsPart)
		{
			string strSanitized = str;
			// Lowercase copy used only for searching. It receives the same underscores at the same
			// positions as strSanitized, which keeps the original casing; this relies on ToLower
			// keeping the length.
			string strPosIndicator = str.ToLower();

			string strWord = string.Empty;
			if (arBadWordsTable == null)
			{
				return strSanitized;
			}
			for (int i = 0; i < arBadWordsTable.Count; ++i)
			{
				strWord = arBadWordsTable[i].ToLower();
				// Each entry searches text already censored by the entries before it, so an entry
				// overlapping an earlier hit can no longer match through the underscores.
				int nPos = strPosIndicator.IndexOf(strWord);
				while (nPos >= 0)
				{
					bool bContainsLetters = false;
					// Whole-word mode skips a hit whose neighbour on either side is a name
					// character. Example with entry "hell": in "hello" the next character 'o' is
					// one, so nothing changes. In "hell!" there is nothing before it and '!' after
					// it, so it becomes "____!".
					if (!bCensorAsPart)
					{
						if (nPos > 0)
						{
							string strCharBefore = strPosIndicator.Substring(nPos - 1, 1);
							bContainsLetters = bContainsLetters || m_dicNameCharacters.ContainsKey(strCharBefore[0]);
						}
						
						// A match that ends the text has no following character, so only the left
						// side is tested.
						if (nPos + strWord.Length < strPosIndicator.Length)
						{
							string strCharAfter = strPosIndicator.Substring(nPos + strWord.Length, 1);
							bContainsLetters = bContainsLetters || m_dicNameCharacters.ContainsKey(strCharAfter[0]);
						}
					}
					
					if (!bContainsLetters)
					{
						string strCensor = string.Empty;
						for (int j = 0; j < strWord.Length; ++j)
						{
							strCensor += "_";
						}
						// Both strings are spliced the same way. Because strCensor has the word's
						// length, the text after the match keeps its indices.
						strPosIndicator = strPosIndicator.Substring(0, nPos) + strCensor + strPosIndicator.Substring(nPos + strCensor.Length);
						strSanitized = strSanitized.Substring(0, nPos) + strCensor + strSanitized.Substring(nPos + strCensor.Length);
					}
					// Searching resumes after the match whether or not it was censored. Without
					// this offset a skipped whole-word hit would be found again forever, and an
					// occurrence overlapping this one is not found.
					nPos = strPosIndicator.IndexOf(strWord, nPos + strWord.Length);

				}
			}
			return strSanitized;
		}

	} // class BadWordsTable

	
}
