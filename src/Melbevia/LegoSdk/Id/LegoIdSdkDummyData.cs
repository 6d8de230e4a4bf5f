/*
 * Holds fixed JSON texts shaped like service replies for four calls: login, logout, fetching a
 * mission list, and posting a mission result. The class has no methods, so callers only read the
 * strings and parse them as they would a real response body. Three of the bodies are objects with
 * a Success flag, but the mission list is a bare JSON array, so its parse target has to be a list
 * type rather than the envelope type. The POST reply describes the same mission as the first
 * element of the GET list, which lets a login, fetch and complete sequence be replayed without a
 * server.
 */
namespace Melbevia.LegoSdk.Id
{
    /// <summary>
    /// Every member is a static readonly string, so the texts are set once when the type is
    /// initialised and are then shared by all readers. They are not compile-time constants, so they
    /// cannot appear where C# demands a constant, such as attribute arguments or switch case
    /// labels. Each one is a verbatim literal in which a doubled quote "" becomes one quote
    /// character, and the line breaks and indentation are kept in the value as ordinary JSON
    /// whitespace.
    /// </summary>
    public class LegoIdSdkDummyData
    {
        /// <summary>
        /// The reply is Success true plus a Data object describing the signed-in account. Data
        /// nests an AuthorizationLevel object with a Name and a numeric Level, and two arrays,
        /// Profiles and SocialIds, that hold one element each. Both date fields use the
        /// \/Date(number)\/ form; because the literal is verbatim, the backslash reaches the JSON
        /// text unchanged, where \/ is the JSON escape for a plain slash. Code that maps these
        /// fields onto a date type needs a JSON reader that understands this form, because a reader
        /// that does not will see only a string.
        /// </summary>
        public static readonly string LOGIN_RESPONSE = @"{
            ""Success"": true,
            ""Data"": {
                ""UserName"": ""demouser1"",
                ""Authenticated"": true,
                ""NeedToActivate"": false,
                ""IsChild"": true,
                ""AuthorizationLevel"": {
                    ""Name"": ""EmailPlusVerified"",
                    ""Level"": 20
                },
                ""Age"": 8,
                ""DateOfBirth"": ""\/Date(1202860800000)\/"",
                ""Country"": ""DK"",
                ""Gender"": ""Male"",
                ""Email"": ""demouser@mail.example"",
                ""LastAuthenticated"": ""\/Date(1467799206000)\/"",
                ""PublicUserId"": ""2499557164854dc8b5ce7e268ce3ae73"",
                ""Avatar"": ""https://services.avatarinventory.lego.com/api/v1/avatar/24995571-6485-4dc8-b5ce-7e268ce3ae73/globalnavigation?fallback=https://mi-od-live-s.legocdn.com/r/account2/r/avatar/24995571-6485-4dc8-b5ce-7e268ce3ae73"",
                ""Profiles"": [{
                    ""Version"": 1,
                    ""Name"": ""legoid""
                }],
                ""SocialIds"": [{
                    ""Name"": ""x"",
                    ""Id"": ""x""
                }],
                ""TosVersion"": 1
            }
        }";

        /// <summary>
        /// The logout reply is the smallest of the envelopes: it has only Success true and no Data
        /// member. Code that reads Data from it finds the member absent rather than set to an empty
        /// object.
        /// </summary>
        public static readonly string LOGOUT_RESPONSE = @"{
            ""Success"": true
        }";

        /// <summary>
        /// The mission list is a top-level array of 20 objects, all with the same 15 keys and in
        /// the same order. In every element MissionCompleted is false, IsMissionRevealed is true,
        /// RewardDownloadUrl is the empty string, IsLevellingEnabled is false, and both Levelled
        /// text fields are JSON null, so only the text and URL fields vary between entries.
        /// MissionId comes in two spellings: some are bare lowercase GUIDs and others are uppercase
        /// GUIDs wrapped in braces. Guid.Parse accepts both forms and yields the same value
        /// whatever the letter case, but a plain string comparison treats the two spellings as
        /// different. Titles and descriptions are Danish and include non-ASCII letters, an en dash
        /// and an ellipsis character. These survive only if the source file keeps the encoding the
        /// compiler reads it in.
        /// </summary>
        public static readonly string GET_REQUEST_RESPONSE = @"[{
            ""MissionId"": ""841e2c7c-a917-456e-97ce-d65a337a94cb"",
            ""Title"": ""Historieeksamen: Skybound"",
            ""Description"": ""For at besejre dine fjender skal du først forstå dem. Indsaml oplysninger om Nadakhan og hans luftpirater, og prøv derefter at gøre dig fortjent til en eksklusiv pakke med koncepttegninger af luftpiraterne!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/mission-24-history-exam-skybound"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/wucru_mission24_572x350.jpg?l.r2=1443132909"",
            ""RewardTitle"": ""Skybound – arkivpakke"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj_reward_archive_s6_skybound.jpg?l.r2=1527665440"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj_reward_archive_s6_skybound_teaser.jpg?l.r2=1331206447"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""history_exam_skybound"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""710e8882-1c03-491e-a7e7-4d5cb82ca55f"",
            ""Title"": ""Historieeksamen: Elementernes Turnering"",
            ""Description"": ""Se, hvordan fortiden former nutiden … test din viden, og bliv belønnet med en eksklusiv samling af koncepttegninger fra ELEMENTERNES TURNERING!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/wu-cru-mission-15"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2015/wucru_mission15_572x350.jpg?l.r2=94255217"",
            ""RewardTitle"": ""ELEMENTERNES TURNERING – arkivpakke"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_archive_s4_tournamentofelements.jpg?l.r2=-1516919299"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_archive_s4_tournamentofelements_teaser.jpg?l.r2=1307926667"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""history_exam_tournament_of_elements"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""c3f472cd-1d38-4296-aec9-b265ba44fdea"",
            ""Title"": ""Kan du se ind i fremtiden? Test dig selv!"",
            ""Description"": ""Ægte mestre kan føle den brise, fremtiden skaber ... ræk ud med sindet og se, om du kan gætte, hvad der venter vores helte i resten af 2016!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/wu-cru-mission-22"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2022/wucru_mission22_572x350.jpg?l.r2=881637059"",
            ""RewardTitle"": ""Zane-maske til udskrivning"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_zane_eye.jpg?l.r2=-921449485"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_zane_eye_teaser.jpg?l.r2=1663917317"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""best_guess"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{4D013A3E-9208-49C5-A422-6C3653FA566F}"",
            ""Title"": ""Jeg hjerte mor"",
            ""Description"": ""Beløn din mor med en gave, du selv bygger til hende."",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-20-4d013a3e920849c5a4226c3653fa566f"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2020/wucru_mission20_572_350_v2.jpg?l.r2=-741591048"",
            ""RewardTitle"": ""Hjerte af guld-medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2020/mission20_lnj_heartofgold.png?l.r2=2096989796"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2020/mission20_lnj_heartofgold_tease.png?l.r2=590950836"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""i_heart_mom"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{C7733864-1505-4B8F-85B3-E89F7CF21864}"",
            ""Title"": ""Pas på vanddragen"",
            ""Description"": ""Vandninjaen Nya mangler endnu at finde sin elementdrage … hun tumler trods alt stadig med nogle uafklarede spørgsmål! Vis din forståelse af elementerne ved at bygge hendes vanddrage!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-18-c773386415054b8f85b3e89f7cf21864"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2018/wucru_mission18_572_350_v2.jpg?l.r2=-1323411806"",
            ""RewardTitle"": ""Vanddragemedalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2018/mission18_lnj_waterdragon.png?l.r2=542729141"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2018/mission18_lnj_waterdragon_tease.png?l.r2=-1896559180"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""beware_the_water_dragon"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""fd8bb247-b447-4834-950f-b74c227daac4"",
            ""Title"": ""Historieeksamen: Besættelse"",
            ""Description"": ""Nyligt overståede begivenheder kan være fremtidige udfordringer, så tag ved lære! Hvis du kan huske kampen mod Morro og mere, bliver du belønnet med en superhemmelig pakke med spøgelses-koncepttegninger!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/wu-cru-mission-19"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2019/wucru_mission19_572x350.jpg?l.r2=-30625297"",
            ""RewardTitle"": ""Besættelse – arkivpakke"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_archive_s5_possession.jpg?l.r2=198598518"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_archive_s5_possession_teaser.jpg?l.r2=1504580501"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""history_exam_possession"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{F5961D42-B785-4594-9C10-7130B6B1BA8D}"",
            ""Title"": ""Tigerenkefælde"",
            ""Description"": ""Djinn'er er sårbare over for tigerenke-edderkoppegift, men hvordan får man fat i noget? Byg en fælde, som kan fange en enorm, dødbringende edderkop, og optjen den eksklusive edderkoppebesejrer-medalje!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-17-f5961d42b78545949c107130b6b1ba8d"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2017/wucru_mission17_572_350_v2.jpg?l.r2=431284905"",
            ""RewardTitle"": ""Edderkoppebesejrer-medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2017/mission17_lnj_spiderwrangler.png?l.r2=577240558"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2017/mission17_lnj_spiderwrangler_tease.png?l.r2=574367434"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""tiger_widow_trap"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{76488CAA-710A-4046-97CC-4F00AFE40A91}"",
            ""Title"": ""Teambyggeri: Grøn maskine!"",
            ""Description"": ""Lloyd, den grønne ninja, har brug for et supersejt GRØNT fartøj … kan du og dit team bygge noget til ham KUN MED GRØNNE KLODSER?"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-23-76488caa710a404697cc4f00afe40a91"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2023/wucru_mission23_572_350_v2.jpg?l.r2=791170163"",
            ""RewardTitle"": ""Grøn ingeniør-medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2023/mission23_lnj_emeraldengineer.png?l.r2=-1552641615"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2023/mission23_lnj_emeraldengineer_tease.png?l.r2=-411898814"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""cru_build_green_machine"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{8BF54DB3-2E1F-4C34-8564-027BEB069B08}"",
            ""Title"": ""KORT OG GODT"",
            ""Description"": ""En rejse kræver viden om, hvor du er, og hvor du vil hen. Byg et kort, som kan vise dig vejen … vis dine evner som korttegner, og få et officielt kort over øen Ninjago!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-14-8bf54db32e1f4c348564027beb069b08"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2014/wucru_mission14_572_350_v2.jpg?l.r2=116771723"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_map_of_ninjago_2.jpg?l.r2=1587060330"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_map_of_ninjago_2_teaser.jpg?l.r2=370677603"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""map_it_out"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""f229119d-aa2f-481f-8a14-87cd772b7d3f"",
            ""Title"": ""NINJA-PATRULJE!"",
            ""Description"": ""En ægte ninja kan bevæge sig lydløst rundt, udspionere fjenden og smugle hemmelige beskeder. Få informationer fra vores venner i LEGO Club ved at læse den seneste udgave af LEGO Club Magazine. Hvis du kan vende tilbage uden at falde i fjendens bagholdsangreb, bliver du belønnet med en supersniger-medalje!"",
            ""LinkUrl"": ""http://catalogs.lego.com/Club/dk/2016/redbrick2dk/#noUrlRewrite"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/wucru_mission4_572x350_v2.jpg?l.r2=-154092842"",
            ""RewardTitle"": ""Belønning"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2013/mission13_lnj_superstealth.png?l.r2=1485444290"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2013/mission13_lnj_superstealth_tease.png?l.r2=-1006201170"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""ninja_recon"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{269DD4C7-0A65-410E-B7D9-F22A625AFF3D}"",
            ""Title"": ""SVÆRDBYGGER"",
            ""Description"": ""For at kunne undsætte sjæle, der er fanget i et djinn-sværd, skal du kunne låse op for dets hemmeligheder. Kan du bygge dit eget og optjene sværdbygger-medaljen?"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-11-269dd4c70a65410eb7d9f22a625aff3d"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2011/wucru_mission11_572_350_v2.jpg?l.r2=-321964946"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2011/mission11_lnj_bladebuilder.png?l.r2=-1440665249"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2011/mission11_lnj_bladebuilder_tease.png?l.r2=818197294"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""blade_builder"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""0650540d-4a17-46a4-8504-f76caee4ecca"",
            ""Title"": ""VÆR HEMMELIG AGENT SOM LUFTPIRAT "",
            ""Description"": ""Kunne du være hemmelig agent på Ulykkesbringeren og gå for at være luftpirat? Tag vores pirattest, og optjen medaljen som hemmelig pirat!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/wu-cru-mission-10-row"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2010/wucru_mission10_572x350.jpg?l.r2=-904253917"",
            ""RewardTitle"": ""Belønning"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2010/mission10_lnj_undercoverpirate.png?l.r2=-1389719954"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2010/mission10_lnj_undercoverpirate_tease.png?l.r2=937204748"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""go_undercover_as_a_sky_pirat"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""3aa5ecd3-6edd-48ab-8dd7-9d38258b6692"",
            ""Title"": ""SKYBOUND!"",
            ""Description"": ""Brug alt, hvad du har lært indtil videre, til at kæmpe mod Nadakhan og hans luftpirater ansigt til ansigt i vores nye, fantastiske onlinespil!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/wu-cru-mission-08"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%208/wucru_mission8_572x350.jpg?l.r2=-241937039"",
            ""RewardTitle"": ""Belønning"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%208/updated%20images/lnj_reward_8_updated.jpg?l.r2=294686708"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%208/updated%20images/lnj_reward_8_teaser.jpg?l.r2=-2099411011"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""skybound"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{2F5BC28A-0B11-4DB5-A113-042DE4079193}"",
            ""Title"": ""ØNSKEMESTER"",
            ""Description"": ""Hvis du kunne opfylde dine venners og din families drømme – og du ikke var en ond djinn – hvad ville de så ønske sig? Optjen en medalje som venligsindet ånd ved at bygge det, de ønsker sig mest!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-7-2f5bc28a0b114db5a113042de4079193"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%207/wucru_mission7_572_350_v2.jpg?l.r2=1924592976"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%207/mission7_lnj_goodgenie.png?l.r2=1615635978"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%207/mission7_lnj_goodgenie_tease.png?l.r2=1616731752"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""wish_master"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{2E0C31CA-1C75-41F1-9BCA-3EE0193CFE64}"",
            ""Title"": ""Forsvar NINJAGO!"",
            ""Description"": ""En ny ondskab vokser frem over skyerne og truer med at rive NINJAGO fra hinanden …sten for sten! Det er op til dig at bygge noget, der kan beskytte øen mod den totale ødelæggelse!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-1-2e0c31ca1c7541f19bca3ee0193cfe64"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%201/wucru_mission1_572_350_v2.jpg?l.r2=-414079399"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_membership.jpg?l.r2=-1764087773"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_membership_teaser.jpg?l.r2=1171874666"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""defend_ninjago"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""90f2b830-99fd-4808-9334-2a5212d7b0a9"",
            ""Title"": ""Videojagt!"",
            ""Description"": ""Viden er en ninjas brændstof, og nysgerrighed er gnisten. Se videomontagen, og besvar derefter spørgsmålene for at optjene ninja-opmærksomhedsmedaljen!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/wu-cru-mission-2"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/wucru_mission2_572x350.jpg?l.r2=-1262706579"",
            ""RewardTitle"": ""Opmærksomhedsmedalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/mission2_lnj_ninjaawareness.png?l.r2=-1238053460"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/mission2_lnj_ninjaawareness_tease.png?l.r2=-1844385093"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""video_hunt"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{97EFB4A8-9D87-4E0E-9C3A-5F52EF08AC88}"",
            ""Title"": ""Teambyggeri: Sej dojo"",
            ""Description"": ""Ninjaer skal have plads til at skærpe deres evner og træne til kampen mod det onde. Gå sammen med dine venner, og byg en dojo, som selv Wu ville være stolt over. "",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-3-97efb4a89d874e0e9c3a5f52ef08ac88"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/wucru_mission3_572_350_v2.jpg?l.r2=272612689"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/mission3_lnj_dojomaster.png?l.r2=1604404745"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/mission3_lnj_dojomaster_tease.png?l.r2=274590302"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""cru_build_dojo_of_awesome"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""10f95133-a284-4fd1-afac-7704d6b134b1"",
            ""Title"": ""Onde ønsker"",
            ""Description"": ""Nadakhan er en listig flaskeånd, en djinn, som altid giver folk PRÆCIS det, de ønsker sig!  I denne mission skal du ønske dig ting, men pas på! Forklar dit ønske så præcist som muligt. Hvis du slipper godt fra det, får du medaljen for omhyggelige ønsker til din profil! Vil du begynde på den næste test, unge ninja? Bare klik på LOGIN, og følg trinnene.  Find derefter den seneste LEGO NINJAGO mission. Vær forsigtig med, hvad du ønsker ... Når du er færdig, skal du notere Wus hemmelige kode ... Hvis du allerede er LEGO Club medlem, kan du gå direkte til missionen! Når du har gennemført missionen, skal du komme tilbage hertil for at få din belønning."",
            ""LinkUrl"": ""http://www.lego.com/da-dk/club/member/articles/details/ninjago-mission-jan-8ed6cfd0c1824017aeadb2598813987c"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/wucru_mission4_572x350_v2.jpg?l.r2=-154092842"",
            ""RewardTitle"": ""Medalje for omhyggelige ønsker"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/mission4_lnj_carefulwishing.png?l.r2=1548923401"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/mission4_lnj_carefulwishing_tease.png?l.r2=-2134789889"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""wicked_wishes"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{45B6A42B-7E04-4914-9A53-DF4DF8672636}"",
            ""Title"": ""Tepotter, tepotter, tepotter!"",
            ""Description"": ""Om det er til din yndlingsdrik eller en farlig ånd, har alle brug for en tepotte. Kan du bygge en beholder, der kan fange Nadakhan?"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-5-45b6a42b7e0449149a53df4df8672636"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%205/wucru_mission5_572_350_v2.jpg?l.r2=-953289649"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_wu_beard.jpg?l.r2=305822472"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_wu_beard_teaser.jpg?l.r2=33928787"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""teapots_teapots_teapots"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }, {
            ""MissionId"": ""{2DA2D1DD-2395-41A4-9F47-FCBE25CAC5D4}"",
            ""Title"": ""Til vands og i luften"",
            ""Description"": ""Piraterne har Ulykkesbringeren, og nu skal DU bygge din egen båd, der kan sejle både til vands og i luften!"",
            ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/galleries/mission-6-2da2d1dd239541a49f47fcbe25cac5d4"",
            ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%206/wucru_mission6_572_350_v2.jpg?l.r2=1692334633"",
            ""RewardTitle"": ""Medalje"",
            ""RewardDownloadUrl"": """",
            ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%206/mission6_lnj_shipcommander.png?l.r2=584426553"",
            ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%206/mission6_lnj_shipcommander_tease.png?l.r2=249924732"",
            ""MissionCompleted"": false,
            ""IsMissionRevealed"": true,
            ""MissionTrackingName"": ""by_air_and_sea"",
            ""IsLevellingEnabled"": false,
            ""LevelledMissionText"": null,
            ""LevelledButtonText"": null
        }]";

        /// <summary>
        /// The reply to posting a result is an envelope with Message "mission-completed", Success
        /// true, and Data holding one mission object with the same 15 keys as the list entries. Its
        /// MissionId, MissionTrackingName, title, description and image URLs match the first
        /// element of GET_REQUEST_RESPONSE. Only two fields differ: MissionCompleted changes from
        /// false to true, and RewardDownloadUrl changes from an empty string to a filled-in link.
        /// Code that merges this reply into the list by MissionId therefore changes exactly that
        /// first entry. The Id is in the bare lowercase form, so a plain string match still finds
        /// that entry.
        /// </summary>
        public static readonly string POST_REQUEST_RESPONSE = @"{
            ""Message"": ""mission-completed"",
            ""Success"": true,
            ""Data"": {
                ""MissionId"": ""841e2c7c-a917-456e-97ce-d65a337a94cb"",
                ""Title"": ""Historieeksamen: Skybound"",
                ""Description"": ""For at besejre dine fjender skal du først forstå dem. Indsaml oplysninger om Nadakhan og hans luftpirater, og prøv derefter at gøre dig fortjent til en eksklusiv pakke med koncepttegninger af luftpiraterne!"",
                ""LinkUrl"": ""http://www.lego.com/da-dk/ninjago/quiz/mission-24-history-exam-skybound"",
                ""ThumbnailImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/wucru_mission24_572x350.jpg?l.r2=1443132909"",
                ""RewardTitle"": ""Skybound – arkivpakke"",
                ""RewardDownloadUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj16_wc_reward_archive_s6.pdf?l.r2=-1819712533"",
                ""RewardImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj_reward_archive_s6_skybound.jpg?l.r2=1527665440"",
                ""RewardTeaserImageUrl"": ""http://cache.lego.com/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj_reward_archive_s6_skybound_teaser.jpg?l.r2=1331206447"",
                ""MissionCompleted"": true,
                ""IsMissionRevealed"": true,
                ""MissionTrackingName"": ""history_exam_skybound"",
                ""IsLevellingEnabled"": false,
                ""LevelledMissionText"": null,
                ""LevelledButtonText"": null
            }
        }";
    }
}
