using System.ComponentModel;

using Galteza.Data.Converters;

namespace Galteza.Data.CustomData
{
    /// <summary>
    /// None is the default value, meaning no command.
    /// </summary>
    public enum DocumentCommands
    {
        None,
        AttachFile,
        DeleteFile,
        OpenManager,
        Exit,
        OpenMenu,

        // Names the document manager handles; each stands for the job above with the same value.
        Init = None,
        LinkNewFile = AttachFile,
        DocumentHover = OpenManager,
        ManageLinksHover = OpenMenu,

        // Names WelraBex sends.
        // Store a generated PDF and link it to the record (LinkDescription "reference,path").
        Add = AttachFile,
        AddDocument = AttachFile,
        CreateAndLinkDocument = AttachFile,
        SaveLink = AttachFile,
        // Delete the stored file whose id is in RefInt1.
        Delete = DeleteFile,
        DeleteLink = DeleteFile,
        DeleteLinkDocument = DeleteFile,
        // Open the attached documents of the record in RefType1/RefInt1.
        NewDocument = OpenManager,
        Documentmaintprop = OpenManager,
        Filter = OpenManager,
        Open = OpenManager,
        OpenWithID = OpenManager,
        OpenWindow = OpenManager,
        OpenDocuments = OpenManager,
        AddEdit = OpenManager,
        ViewDocList = OpenManager,
        Search = OpenManager,
        LoadFiles = OpenManager,
        FormInitialize = OpenManager,
        // Sent when WelraBex closes: the document manager ends too.
        ChangeProgram = Exit
    }

    /// <summary>
    /// The single letters are the stored codes and the Description gives the matching return form.
    /// The numbers are not in alphabetical order, so they must not be renumbered.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EmploymentCodeEnum
    {
        [Description("Agriculture - 943")]
        A = 0,
        [Description("Household - Sch H")]
        H = 1,
        [Description("Military - 941")]
        M = 2,
        [Description("Medicare qualified government employment - 941")]
        Q = 3,
        [Description("Railroad - CT-1")]
        X = 4,
        [Description("Regular - 944")]
        F = 5,
        [Description("Regular (all others) - 941")]
        R = 6,

        /// <summary>
        /// Names the W-3 builder uses for the kind-of-payer boxes, each the code of the box it marks
        /// (941, Military, 943, 944 on the first row; CT-1, Household, Medicare government on the second).
        /// </summary>
        [Description("Regular (all others) - 941")]
        T = R,
        [Description("Military - 941")]
        CF = M,
        [Description("Agriculture - 943")]
        PENS = A,
        [Description("Regular - 944")]
        RCT = F,
        [Description("Railroad - CT-1")]
        MCR = X,
        [Description("Household - Sch H")]
        CT = H,
        [Description("Medicare qualified government employment - 941")]
        CFP = Q,
        [Description("Regular (all others) - 941")]
        Not_Applicable_or_Minister_With_Request_for_Exemption_From_SS_Tax = R,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KindOfEmployerEnum
    {
        [Description("Federal government")]
        F = 0,
        [Description("State/local non-501C")]
        S = 1,
        [Description("501C Non-government")]
        T = 2,
        [Description("State/local 501C")]
        Y = 3,
        [Description("None apply")]
        N = 4,

        /// <summary>
        /// Names the W-3 builder uses for the kind-of-employer boxes, each the code of the box it marks.
        /// </summary>
        [Description("None apply")]
        NONE = N,
        [Description("None apply")]
        None_Applies_to_State_and_Local_Government_Employers = N,
        [Description("501C Non-government")]
        NONPROFIT = T,
        [Description("State/local non-501C")]
        STATE_EIN = S,
        [Description("State/local 501C")]
        STATE_TAX_ONLY = Y,
        [Description("Federal government")]
        EIN_ONLY = F,
    }    
   
    public static class W2Constants
    {
        /// <summary>
        /// Every W-2 output record is padded to this fixed length, with Blank used to fill unused
        /// positions.
        /// </summary>
        public const int CharactersPerLine = 512;
        public const string Blank = " ";
    }
}
