namespace Assets.Scripts.Core
{
    /// <summary>
    /// One saved score, written as JSON when a run ends.
    /// </summary>
    [System.Serializable]
    public class SC_ScoreEntryData
    {
        public string name;
        public int score;

        public SC_ScoreEntryData(string p_name, int p_score)
        {
            name = p_name;
            score = p_score;
        }
    }
}
