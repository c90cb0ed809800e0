/// <summary>
/// Fixed values the game shares: string ids of the tutorial lines and the table's stage types.
/// </summary>
public static class Define
{
    /// <summary>
    /// String table ids of the tutorial dialogue on stage 1001; each id is 1000 plus the number in
    /// its name.
    /// </summary>
    public static class String
    {
        public const int _3_Rotate = 1003;
        public const int _4_Rotate = 1004;
        public const int _7_FillCube = 1007;
        public const int _8_Rule = 1008;
        public const int _9_NumberRule = 1009;
        public const int _10_MultipleSelect = 1010;
        public const int _11_SwitchMode = 1011;
        public const int _12_Cross = 1012;
        public const int _13_YouCanSendSpirit = 1013;
    }

    public static class TableData
    {
        /// <summary>
        /// Values of a stage's Stagetype column.
        /// </summary>
        public static class StageType
        {
            public const string Boss = "Boss";
            public const string FinalBoss = "FinalBoss";
        }
    }
}
