// Stand-in for the Google Play Games plug-in's GooglePlayGames.BasicApi types (client configuration, achievement).
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public class Achievement
    {
        public bool IsIncremental { get; set; }
    }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public Builder RequestEmail() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
