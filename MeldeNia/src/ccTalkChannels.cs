/*
 * Maps a channel identifier reported by an acceptor to the amount string sent as credit, or to an
 * empty string when the identifier is not a recognised euro value.
 */
namespace MeldeNia
{
    class ccTalkChannels
    {
        /// <summary>
        /// Coin IDs are EU, three digits of cents, then A; bill IDs are EU, four digits of euros,
        /// then A. EU050A gives 0,50 in German format, EU200A gives 2, EU0010A gives 10, and
        /// EU020A, under 50 cents, gives empty. Digits that fail to parse leave value 0 and also
        /// give empty.
        /// </summary>
        public static string ChannelToMoneyValue(ccAddress devType, string identifier)
        {
            if (devType == ccAddress.CoinAcceptor && identifier.Length == 6)
            {
                if (identifier.Substring(0, 2) == "EU" && identifier[5] == 'A')
                {
                    uint value = 0;
                    try
                    {
                        value = uint.Parse(identifier.Substring(2, 3));
                    }
                    catch (System.FormatException) { }

                    if (value >= 5 && value <= 200)
                    {
                        if (value < 50)
                            return ""; // don't know what those tokens are worth, skipping them

                        double euroValue = value / 100.0;

                        if (euroValue < 1)
                        {
                            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture("de-DE");
                            return euroValue.ToString("F2", ci);
                        }
                        return euroValue.ToString("F0");
                    }
                }
            }
            else if (devType == ccAddress.BillAcceptor && identifier.Length == 7)
            {
                if (identifier.Substring(0, 2) == "EU" && identifier[6] == 'A')
                {
                    uint value = 0;
                    try
                    {
                        value = uint.Parse(identifier.Substring(2, 4));
                    }
                    catch (System.FormatException) { }

                    if (value >= 5 && value <= 500)
                    {
                        return value.ToString("F0");
                    }
                }
            }

            return "";
        }

    }
}
