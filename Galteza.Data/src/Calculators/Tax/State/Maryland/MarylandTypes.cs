namespace Galteza.Data.Calculators.Tax.State.Maryland;

/// <summary>
/// The local tax tiers of the Maryland tables; a location points at its tier, and the tier picks
/// the TaxableWithholdings rows. Delaware is the tier for Delaware residents working in Maryland.
/// </summary>
public enum MarylandPercentage : byte
{
    OnePointSeventyFive_Local_And_NonResidents = 0,
    TwoPointTwentyFive_Local = 1,
    TwoPointForty_Local = 2,
    TwoPointFifty_Local = 3,
    TwoPointSixty_Local = 4,
    TwoPointSixtyFive_Local = 5,
    TwoPointEighty_Local = 6,
    TwoPointEightyFive_Local = 7,
    TwoPointNinety_Local = 8,
    ThreePointZero_Local = 9,
    ThreePointZeroFive_Local = 10,
    ThreePointTen_Local = 11,
    ThreePointFifteen_Local = 12,
    ThreePointTwenty_Local = 13,
    Delaware = 14,
}

/// <summary>
/// Maryland counties (and Baltimore City) with their own local rate, plus nonresidents and
/// Delaware residents.
/// </summary>
public enum MarylandLocation : byte
{
    Allegany = 0,
    AnneArundel = 1,
    BaltimoreCity = 2,
    BaltimoreCounty = 3,
    Calvert = 4,
    Caroline = 5,
    Carroll = 6,
    Cecil = 7,
    Charles = 8,
    Delaware = 9,
    Dorchester = 10,
    Frederick = 11,
    Garrett = 12,
    Harford = 13,
    Howard = 14,
    Kent = 15,
    Montgomery = 16,
    Nonresident = 17,
    PrinceGeorge = 18,
    QueenAnne = 19,
    Somerset = 20,
    StMary = 21,
    Talbot = 22,
    Washington = 23,
    Wicomico = 24,
    Worcester = 25,
}

/// <summary>
/// One location of a Maryland table: its tier and its local rate as a fraction.
/// </summary>
public class Maryland_TaxLocation
{
    public MarylandLocation MarylandLocation { get; set; }
    public MarylandPercentage MarylandTaxPercentage { get; set; }
    public decimal Rate { get; set; }
}
