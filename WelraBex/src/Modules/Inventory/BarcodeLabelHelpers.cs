using System;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Builds one printer command string for a batch of inventory labels; lblsize 4 selects the 4x6
    /// layout and any other value selects 2x4.
    /// </summary>
    public static class BarcodeLabelHelpers
    {
        // Creates Inventory Barcode Labels
        // lblsize - label size
        // invCode - inventory code
        // invDesc - inventory description
        // invBinLoc - inventory bin/location
        // invDate - describes whatever date we are using (i.e. Reorder Date)
        // invMfg - inventory manufacturer
        // invUnits - inventory unit
        // invCategory - inventory category
        // invType - inventory type
        // lblcount - number of labels
        public static string CreateLabel(
            int lblsize,
            string invCode,
            string invDesc,
            string invBinLoc,
            string invDate,
            string invMfg,
            string invUnits,
            string invCategory,
            string invType,
            int lblcount)
        {
            // ensure all of these are not null
            invCode ??= String.Empty;
            // Null fields become empty so concatenation never prints "null" and the Length checks
            // below never throw.
            invDesc ??= String.Empty;
            invBinLoc ??= String.Empty;
            invDate ??= String.Empty;
            invMfg ??= String.Empty;
            invUnits ??= String.Empty;
            invCategory ??= String.Empty;
            invType ??= String.Empty;

            // make sure length of all of these fields are within what we want forthcoming output on label to look like
            if (invCode.Length > 20)
                invCode = invCode[..20];
            // Each field is cut to a fixed maximum length so its text stays inside its box on the
            // label; the code is limited to 20 characters.
            if (invMfg.Length > 42)
                invMfg = invMfg[..42];
            if (invDesc.Length > 52)
                invDesc = invDesc[..52];
            if (invUnits.Length > 10)
                invUnits = invUnits[..10];
            if (invCategory.Length > 32)
                invCategory = invCategory[..32];
            if (invType.Length > 11)
                invType = invType[..11];
            if (invBinLoc.Length > 30)
                invBinLoc = invBinLoc[..30];

            // All fields are placed in a fixed dot grid on a 1200 dot wide label, so changing a
            // maximum length may make text overlap neighbouring fields.
            if (lblsize == (int)ZebraLabelSize.Large) // 4x6 label
            {
                // 11dots per 3mm, multiply by character count, then centered (1200-that)/2
                var barcodeX = ((invCode.Length * 11) + 45) * 3;
                // The barcode start is centred on the 1200 dot width; for an 8 character code the
                // width is (8*11+45)*3 = 399 dots, so barcodeX = (1200-399)/2 = 400. A code over about
                // 32 characters would make barcodeX negative, but the 20 character cap prevents that.
                barcodeX = (1200 - barcodeX) / 2;
                var strLblBuild = "^XA~TA000~JSN^LT0^MNW^MTT^PON^PMN^LH0,0^JMA^PR3,3~SD23^JUS^LRN^CI0^XZ^XA^MMT^PW1200^LL0600^LS0^FO0,32^GFA,06912," +
                    "06912,00036,:Z64:eJztWEuO6yAQxMiLiJWPYGUVcQovOBjrdwovEaec/gCODTSezPKlNUkcq12q6W8Rpb72td+YvuEz3fCJQWk/8HFOzduAToxKhwHOssBLdjExehNlQrNz" +
                    "2+yGfHYdd9FnmiZ4CQ7wPPAJOgr/mNuID34KXPAVlIRDsYG3pR8gjA3jRNPzAS6YL+Dj5p6PBRyFODZ2U4+xoeBM/SqKjINB0nvHxzkK0AZXauvjIAZQ6eMsFBeOTS9ChKM4xr" +
                    "1IE598LeKw2bbLNImFU3D8AAf5lOtmwuIZp5n4Jcenb4ZSFen6AWitxM9UNnJjWQiNTXWsV5hCDZxcOpJxyveEqUwDhsq4myQ2Tal68ZfnUz3XhtMoNopa66gYCLdt1M/sh" +
                    "B4/cHYm9kQ+a4vPndIpOJZbzPyVD3DBl27wuRGeA4fHTzDx8Skfj58683nWe2wcn3jgIB+so3BtDMejUCaj8mgHPk/KWbVXFyWN5ITjM46hHsM2u1Q07qtReDDXaU4QH746" +
                    "+9yoHZXHBXy81fWZz41cqZKrlfMFtl59GrGp7iQcm9cgUbsUdCNX1cJIOBQa5qMrnDo+1zs246T15Rs4rslnO92Lnscpp4obCxTHCae5zpdThDzgBH425+2BFf2Os9X6a8Zp" +
                    "/cZH7zC09oMPMwQ+r8OH9M4ZplZAgMO7wWQ+plJSWxWcuVJAe95ZhY9BJeVPj1XBIQV05QPvNqTWwmscQSefDp8zDnUWdXnigzjr9cGLVeX0oA7VWUGhRUnWJavajdtaH6V8D" +
                    "6ea1Tz2aBza3PZ/4rPyGFS8okdWxQdqR4cynpPskHFYdlz5aOSRx06SHV7Eaavnf3icKHxY9YowihXr9a5emQ9/QZyuVmXrrDET3viYG7ma25IM+ay6tNYntcM4Adfnsb4+5" +
                    "aOQT9Zfd3B6az7QsPG/4bN1+SSz7Rpc3q86MuhBe1RxKZs2ThHucz4N1mZyj1k+VfqGTwkIK+h2/eQHqQRjs5YLH8enwZZPOQCwYpHDvAgn9z3hEU5Tx6uyyKXTBQ5onXF6" +
                    "NvGfJBFf1isOjTAv5k1xaPp8XrBOWbEIfNLIkST0w6Ji9jLO7NKhXZCsIFex/AbxmYanL4PKJQzWhFPl4N4zzThWHO+LWDtsoFwoYZLPLHMhszBXR+Ni8ItPMvEXn2w3FDRQ" +
                    "Gvt87Wtf+9r/bD+l/FSM:DF0F^BY3,3,186^FT" +
                    barcodeX +
                    ",500^BCN,,N,N^FD>:I" + invCode + "C^FS" +
                    "^FO25,536^FB1175,1,,C^A0N,42,40^FH\\^FD" + invMfg + "^FS" +
                    "^FT302,75^A0N,50,50^FH\\^FD" + invCode + "^FS" +
                    "^FT995,74^A0N,42,40^FH\\^FD" + invDate + "^FS" +
                    "^FT397,204^A0N,42,40^FH\\^FD" + invBinLoc + "^FS" +
                    "^FT54,278^A0N,50,50^FH\\^FD" + invDesc + "^FS" +
                    "^FT999,200^A0N,42,40^FH\\^FD" + invUnits + "^FS" +
                    "^FT996,138^A0N,42,40^FH\\^FD" + invType + "^FS" +
                    "^FT396,149^A0N,42,40^FH\\^FD" + invCategory + "^FS" +
                    "^FO918,151^GB270,0,3^FS" +
                    "^FO917,90^GB272,0,3^FS" +
                    "^FO23,217^GB1162,0,3^FS" +
                    "^FO910,39^GB0,170,3^FS" +
                    "^FT230,188^A0N,29,28^FH\\^FDBin/Location:^FS" +
                    "^FT273,139^A0N,29,28^FH\\^FDCategory:^FS" +
                    "^FT925,188^A0N,29,28^FH\\^FDUnits:^FS" +
                    "^FT925,129^A0N,29,28^FH\\^FDType:^FS" +
                    "^FT922,62^A0N,29,28^FH\\" +
                    "^FDDate:^FS" +
                    "^FO268,101^GB638,0,3^FS^PQ" + lblcount + ",0,1,Y^XZ";
                return strLblBuild;
            }
            else // 2x4 label
            {
                // 11dots per 3mm, multiply by character count, then centered (900-that)/2
                var barcodeX = ((invCode.Length * 11) + 45) * 3;
                // Centred start on the 900 dot width; for an 8 character code this is (900-399)/2
                // = 250.
                barcodeX = (900 - barcodeX) / 2; // start point
                // The 2x4 fields use inverted orientation, so the position is mirrored from the
                // right edge: 900-250 = 650 for the same 8 character code.
                barcodeX = 900 - barcodeX; // rotate
                var strLblBuild = "^XA~TA000~JSN^LT0^MNW^MTT^PON^PMN^LH0,0^JMA^PR3,3~SD23^JUS^LRN^CI0^XZ" +
                    "^XA^MMT^PW900^LL0300^LS0" +
                    "^FO768,192^GFA,01536,01536,00016,:Z64:eJztkk1ugzAQhQcT1ciqyhFieRX5BN3BIjfpQTJqFmGXK7CMfIg2vUl" +
                    "U9QBdZoFwx+YnNiGtuuuiL1Lg+fH5wQDAv/6EytgmzdTfh3aV2jz0m8TmeLGp3dr9MaDtm90dw/xot6fIb5KP0J8KfI/yBTyN9pE8LY6FrfcJjlen1p0PntvEuuNwA7nFF4B" +
                    "s9Nx2x/KSA0jFYPQQyedVhjifr/IWgCmhen/Oo1mmTX6m9gp6Pm34Z5jzFmommQp83N46mnh6Ap8Puy/8P3O5UkyCkP5yHr/J5b5rhz5f7qL2u8K9F0Xt2ue8wAjnrwgZOt4I7" +
                    "5dDsvb9KXktNaHGzy95gCtVmNGmZrJajmeKaIHTvFNG7RXRuj5E6+seZ1JJx5t6FqcNsq59kpdDvXL097y7d4NRO/16IT02M6hv4OD2ZQFdRu303UlWs5vt1H8Qh5CnuQftlBt" +
                    "h2PzsOunn25N3Elf5VKsf8t/oC4V4bwo=:C9C0^BY3,3,99^FT" + barcodeX + ",72^BCI,,N,N^FD>:I" + invCode + "C^FS" +
                    "^FT742,246^A0I,42,40^FH\\^FD" + invCode + "^FS" +
                    "^FT135,273^A0I,25,26^FH\\^FD" + invDate + "^FS" +
                    "^FT240,240^A0I,25,28^FH\\^FD" + invBinLoc + "^FS" +
                    "^FT762,191^A0I,33,31^FH\\^FD" + invDesc + "^FS" +
                    "^FO25,33^FB820,1,,C^A0I,33,33^FH\\^FD" + invMfg + "^FS" +
                    "^PQ" + lblcount + ",0,1,Y^XZ";
                return strLblBuild;
            }
        }
    }
}
