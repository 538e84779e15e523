namespace Obneren.ScrewPuzzle
{
    public class InitSettings
    {
        public static CommonSettings CommonDataSettings { get; } = new CommonSettings();

        public class CommonSettings
        {
            /// <summary>
            /// Asset name of the skin store database (its CreateAssetMenu file name).
            /// </summary>
            public string SkinDatabaseName => "Skin Store Database";
        }
    }
}
