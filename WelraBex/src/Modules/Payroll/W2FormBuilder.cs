using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using WahooORM;
using Color = System.Drawing.Color;

namespace WelraBex.Modules.Payroll {
	/// <summary>
	/// FileExtension and GetPdfFormFromDocument are used here without being declared in this class,
	/// so they are inherited. Every builder below is static and keeps no state between calls.
	/// </summary>
	public class W2FormBuilder : PdfFormBuilderBase {


		/// <summary>
		/// Entry point. It returns null for the form types it does not build, a possibly empty
		/// collection for the ones it does, and throws for an unknown type. w3Rec is read only for
		/// Fw3, and isForDocManage only for Fw24UpIns. year selects the template file and, from
		/// 2026, the newer Box 14 and check-box layout.
		/// </summary>
		public SynchronizedObservableCollection<PdfForm> CreateW2Pdf(int year, PdfFormType formType, ObservableCollection<object> selectedEmployeesList,
	W3Record w3Rec, bool isForDocManage = false) {

			// Sorting by SSN fixes the order of the output files and of the halves on each Copy A
			// / Copy 1 sheet. The cast throws if any selected item is not a PRW2.
			SynchronizedObservableCollection<PRW2> calculatedW2DataList = selectedEmployeesList
				.Cast<PRW2>()
				.OrderBy(ee => ee.SSN)
				.ToWahooObservableCollection();

			switch (formType) {


				// Form types this builder does not produce return null rather than an empty
				// collection, so the caller must check for null.
				case PdfFormType.F941: //This is here because the calling template that builds all the files doesnt separate them and this way the calling method
					return null;
				case PdfFormType.F941ScheduleB:
					return null;//This is here because the calling template that builds all the files doesnt separate them and this way the calling method
				case PdfFormType.None:
					return null;

				case PdfFormType.F1095C:
					return null;

				case PdfFormType.F1095B:
					return null;

				case PdfFormType.F1094C:
					return null;

				case PdfFormType.Fw24UpIns:
					// With instructions, each output file holds the filled form page followed by
					// the template's instructions page. This is the only case that passes
					// isForDocManage on.
					return CreateW24UpFiles(year, calculatedW2DataList, true, isForDocManage);
				case PdfFormType.Fw24Up:
					// No isForDocManage is passed, so the default false applies and
					// generic-template output is stamped and watermarked.
					return CreateW24UpFiles(year, calculatedW2DataList, false);
				case PdfFormType.Fw3:
					// The sorted employee list is not used for the transmittal; every value comes
					// from w3Rec.
					return CreateW3File(year, w3Rec);
				case PdfFormType.Fw2CopyA:
						// The bool picks the Copy A template set when true and the Copy 1 set when
						// false; the filling is identical.
						return CreateW2File(year, calculatedW2DataList, true);
				case PdfFormType.Fw2Copy1:
						return CreateW2File(year, calculatedW2DataList, false);
				default:
					// Any new PdfFormType must be added here, or requesting it throws.
					throw new ArgumentOutOfRangeException("formType", formType, null);
			}
		}

		/// <summary>
		/// Produces one output file per employee page, so an employee yields one to three files.
		/// Example for 2025: any Box12ECode with an empty Box12ICode gives pages 0 and 1, and
		/// therefore two files. From 2026 a set OtherICode would add a third. printInstructions
		/// appends the instructions page and picks the form type recorded on each PdfForm.
		/// </summary>
		private static SynchronizedObservableCollection<PdfForm> CreateW24UpFiles(int year, IEnumerable<PRW2> calculatedW2DataList, bool printInstructions, bool isForDocManage = false) {
			SynchronizedObservableCollection<PdfForm> pdfForms = new SynchronizedObservableCollection<PdfForm>();

			// Set when falling back to the generic template. The output is then stamped with the
			// year and watermarked, unless it is for document management.
			bool wasATemplate = false;
			// The year-specific template is preferred; the name is built from the year and
			// FileExtension. If neither it nor the generic template exists, an empty collection is
			// returned rather than throwing.
			string fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W2 Form(4UP) " + year + FileExtension);
			if (!File.Exists(fileName)) {
				fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W2 Form(4UP) Template.pdf");
				if (!File.Exists(fileName)) { return pdfForms; }
				wasATemplate = true;
			}

			// The template stays open for the whole run, because every output page is imported
			// from it.
			using (PdfLoadedDocument loadedDocument = new PdfLoadedDocument(fileName, true)) {
				// Records arrive in the caller's SSN order, so the returned forms follow that
				// order, with each employee's pages together and in page order.
				foreach (PRW2 calculatedW2Data in calculatedW2DataList) {
					// pageNbr indexes the three form pages, each holding four Box 12 slots (A-D,
					// E-H, I-L). From 2026 each page also holds four Box 14 rows. Setting pageNbr
					// to 3 inside the switch ends the loop early once the next page would be
					// blank.
					for (int pageNbr = 0; pageNbr < 3; pageNbr++) {
						// A new document per page keeps each employee page in its own saved file,
						// while the template document stays open and shared across them.
						using (PdfDocument doc = new PdfDocument()) {
							doc.PageSettings.Size = PdfPageSize.Letter;
							// Zero margins keep the imported page and the overlay rectangles
							// measured from the paper's edge, so the hard-coded coordinates line
							// up with the template boxes.
							doc.PageSettings.Margins.All = 0;
							// Template page 0 is the form; page 1 holds the instructions.
							PdfPage page = doc.ImportPage(loadedDocument, 0);
							// The instructions are imported after the form page, so the form stays
							// the first page of each file. Only the form page is passed on to be
							// filled.
							if (printInstructions) {
								doc.ImportPage(loadedDocument, 1);
							}
							// pageNbr tells the filler which Box 12 and Box 14 group to print and
							// whether the wage, tip and state boxes belong on this page.
							CreateOneW24UpFile(year, calculatedW2Data, page, pageNbr, wasATemplate, isForDocManage);

							// A random file name in the local temp folder keeps separate files
							// from the same run from colliding.
							string outputFileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
								Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
							// Save comes before Close(true), and the saved path is what gets
							// recorded in the PdfForm below.
							doc.Save(outputFileName);
							doc.Close(true);

							// Each form carries the employee number and December 31 of the tax
							// year as its date. The form type reflects whether instructions were
							// included.
							PdfForm pdfForm = GetPdfFormFromDocument(calculatedW2Data.EmpNbr,
								printInstructions ? PdfFormType.Fw24UpIns : PdfFormType.Fw24Up, new DateTime(year, 12, 31), outputFileName);
							pdfForms.Add(pdfForm);
							// Decides after saving whether another page is needed. Page index 2
							// has no case, so after it the for loop ends on its own when pageNbr
							// reaches 3.
							switch (pageNbr) {
								case 0:
									// A second page is needed only when slot E is used. From 2026
									// an "Other" code in row E also needs it, because Box 14 then
									// spreads across pages as well.
									if (string.IsNullOrEmpty(calculatedW2Data.Box12ECode) && (year < 2026 || string.IsNullOrEmpty(calculatedW2Data.OtherECode))) {
										//Empty page, assume we have no second page
										pageNbr = 3;
									}
									break;
								case 1:
									// Example for 2026: with Box12ICode empty but OtherICode set,
									// the loop goes on, so slots I-L and Box 14 rows I-L print on
									// a third page.
									if (string.IsNullOrEmpty(calculatedW2Data.Box12ICode) && (year < 2026 || string.IsNullOrEmpty(calculatedW2Data.OtherICode))) {
										//Empty page, assume we have no check boxes on the 3rd page
										pageNbr = 3;
									}
									break;
							}
						}
					}
				}
				// Closing waits until every employee is done, because each iteration imports from
				// this document.
				loadedDocument.Close(true);
				return pdfForms;
			}

		}

		/// <summary>
		/// Fills one 4-up page for one employee. The wage and tax boxes, tips, check boxes and
		/// state/local lines print only on page index 0. Identity and address fields repeat on
		/// every page so each continuation page stands alone. prevYear means the generic template
		/// was used.
		/// </summary>
		private static void CreateOneW24UpFile(int year, PRW2 prw2, PdfPage page, int pageNbr, bool prevYear, bool isForDocManage = false) {
			// One overlay element fills the whole page. Its Pen and Font are changed near the end
			// for the year stamp, and the Font is changed temporarily inside PrintBox14.
			CogPdfTextOverlayElement overlayText = new CogPdfTextOverlayElement();
			// A single blank is printed first at the top of the page, before any real field.
			overlayText.PrintText(page, " ", new RectangleF(10.88F, 16.34F, 88, 12), PdfTextAlignment.Center);
			overlayText.PrintText4(page, prw2.SSN, new RectangleF(20.88F, 46.34F, 88, 12), PdfTextAlignment.Center);
			overlayText.PrintText4(page, prw2.EmployeerID, new RectangleF(20.88F, 72.77F, 88, 12), PdfTextAlignment.Center);
			if (pageNbr == 0) {
				// These money boxes use the "F2" format, while the state, local and Box 12 amounts
				// further down use DecimalToStringForPdf's default format.
				overlayText.PrintText4(page, prw2.WagesTipsOther.DecimalToStringForPdf("F2"), new RectangleF(113.58F, 43.95F, 89.3F, 10.09F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.SocSecWages.DecimalToStringForPdf("F2"), new RectangleF(113.58F, 61.3F, 89.3F, 10.09F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.MedicareWages.DecimalToStringForPdf("F2"), new RectangleF(113.58F, 79.45F, 89.3F, 10.09F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.FIT.DecimalToStringForPdf("F2"), new RectangleF(207, 43.95F, 89.3F, 10.09F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.SocSecWithheld.DecimalToStringForPdf("F2"), new RectangleF(207, 61.3F, 89.3F, 10.09F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.MedicareWithheld.DecimalToStringForPdf("F2"), new RectangleF(207, 79.45F, 89.3F, 10.09F), PdfTextAlignment.Right);
			}
			overlayText.PrintText4(page, prw2.EmployeerName, new RectangleF(32.62F, 99.0F, 263, 9.76F), PdfTextAlignment.Left);
			// Only the first three lines that BuildAddressLines returns are printed, 10 points
			// apart from y 109. With fewer lines the lower boxes stay empty, and any fourth line
			// is dropped.
			string[] employerAddrLines = StringExtensions.BuildAddressLines(prw2.EmployeerAddr1, prw2.EmployeerAddr2, prw2.EmployeerCity, prw2.EmployeerState, prw2.EmployeerZip);
			if (employerAddrLines.Length > 0) {
				overlayText.PrintText4(page, employerAddrLines[0], new RectangleF(40F, 109.0F, 255.62F, 9.76F), PdfTextAlignment.Left);
			}
			if (employerAddrLines.Length > 1) {
				overlayText.PrintText4(page, employerAddrLines[1], new RectangleF(40F, 119.0F, 255.62F, 9.76F), PdfTextAlignment.Left);
			}
			if (employerAddrLines.Length > 2) {
				overlayText.PrintText4(page, employerAddrLines[2], new RectangleF(40F, 129.0F, 255.62F, 9.76F), PdfTextAlignment.Left);
			}

			// The employee number is centered in a wide box between the employer block and the
			// employee block.
			overlayText.PrintText4(page, prw2.EmpNbr, new RectangleF(68, 147, 227, 12), PdfTextAlignment.Center);
			// The employee name comes from FullNameWithInitial as one string, whereas the
			// two-per-sheet form splits first name plus MI from last name.
			overlayText.PrintText4(page, prw2.FullNameWithInitial, new RectangleF(32.62F, 170.0F, 263, 9.76F), PdfTextAlignment.Left);
			// Same three-line pattern as the employer address, starting at y 180.
			string[] employeeAddrLines = StringExtensions.BuildAddressLines(prw2.Addr1, prw2.Addr2, prw2.City, prw2.State, prw2.Zip);
			if (employeeAddrLines.Length > 0) {
				overlayText.PrintText4(page, employeeAddrLines[0], new RectangleF(40F, 180.0F, 255.62F, 9.76F), PdfTextAlignment.Left);
			}
			if (employeeAddrLines.Length > 1) {
				overlayText.PrintText4(page, employeeAddrLines[1], new RectangleF(40F, 190.0F, 255.62F, 9.76F), PdfTextAlignment.Left);
			}
			if (employeeAddrLines.Length > 2) {
				overlayText.PrintText4(page, employeeAddrLines[2], new RectangleF(40F, 200.0F, 255.62F, 9.76F), PdfTextAlignment.Left);
			}

			if (pageNbr == 0) {
				overlayText.PrintText4(page, prw2.SocSecTips.DecimalToStringForPdf("F2"), new RectangleF(20.88F, 223.4F, 88, 10.9F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.AllocatedTips.DecimalToStringForPdf("F2"), new RectangleF(114.5F, 223.4F, 88, 10.9F), PdfTextAlignment.Right);
				// An empty string is printed into the box to the right of allocated tips, so that
				// box stays blank.
				overlayText.PrintText4(page, string.Empty, new RectangleF(208, 223.4F, 88, 10.9F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.DependentCareBene.DecimalToStringForPdf("F2"), new RectangleF(20.88F, 241.0F, 88, 10.9F), PdfTextAlignment.Right);
				overlayText.PrintText4(page, prw2.NonClassifiedPlans.DecimalToStringForPdf("F2"), new RectangleF(114.5F, 241.0F, 88, 10.9F), PdfTextAlignment.Right);
				// The check boxes take nullable bools. Null counts as false and prints nothing.
				overlayText.PrintText4(page, prw2.StatutoryEmp.GetValueOrDefault() ? "X" : string.Empty, new RectangleF(20.88F, 259.0F, 67, 10.9F), PdfTextAlignment.Center);
				overlayText.PrintText4(page, prw2.RetirementPlan.GetValueOrDefault() ? "X" : string.Empty, new RectangleF(20.88F, 277.0F, 67, 10.9F), PdfTextAlignment.Center);
				overlayText.PrintText4(page, prw2.ThirdParySickPay.GetValueOrDefault() ? "X" : string.Empty, new RectangleF(20.88F, 295.5F, 67, 10.9F), PdfTextAlignment.Center);
				// A state line prints only when its state code is set. The employer state ID and
				// the amounts on that line are then printed even if they are empty.
				if (!string.IsNullOrEmpty(prw2.State1Code)) {
					overlayText.PrintText4(page, prw2.State1Code, new RectangleF(20.88F, 307.0F, 18, 10.9F), PdfTextAlignment.Center);
					overlayText.PrintText4(page, prw2.EmployeerStateID1, new RectangleF(42.4F, 307.0F, 80, 10.9F), PdfTextAlignment.Center); ;
					overlayText.PrintText4(page, prw2.State1WagesTips.DecimalToStringForPdf(), new RectangleF(126F, 307.0F, 80, 10.9F), PdfTextAlignment.Right);
					overlayText.PrintText4(page, prw2.State1IncomeTax.DecimalToStringForPdf(), new RectangleF(211, 307.0F, 85, 10.9F), PdfTextAlignment.Right);
				}
				// The second state line sits 12 points below the first.
				if (!string.IsNullOrEmpty(prw2.State2Code)) {
					overlayText.PrintText4(page, prw2.State2Code, new RectangleF(20.88F, 319.0F, 18, 10.9F), PdfTextAlignment.Center);
					overlayText.PrintText4(page, prw2.EmployeerStateID2, new RectangleF(42.4F, 319.0F, 80, 10.9F), PdfTextAlignment.Center);
					overlayText.PrintText4(page, prw2.State2WagesTips.DecimalToStringForPdf(), new RectangleF(126, 319.0F, 80, 10.9F), PdfTextAlignment.Right);
					overlayText.PrintText4(page, prw2.State2IncomeTax.DecimalToStringForPdf(), new RectangleF(211, 319.0F, 85, 10.9F), PdfTextAlignment.Right);
				}
				// Local lines are keyed on the locality name, not on the amounts, so an amount
				// with no name never prints.
				if (!string.IsNullOrEmpty(prw2.Local1Name)) {
					overlayText.PrintText4(page, prw2.Local1WagesTips.DecimalToStringForPdf(), new RectangleF(20.88F, 345.0F, 88, 10.9F), PdfTextAlignment.Right);
					overlayText.PrintText4(page, prw2.Local1IncomeTax.DecimalToStringForPdf(), new RectangleF(114, 345.0F, 88, 10.9F), PdfTextAlignment.Right);
					overlayText.PrintText4(page, prw2.Local1Name, new RectangleF(207, 345.0F, 89, 10.9F), PdfTextAlignment.Center);
				}
				if (!string.IsNullOrEmpty(prw2.Local2Name)) {
					overlayText.PrintText4(page, prw2.Local2WagesTips.DecimalToStringForPdf(), new RectangleF(20.88F, 357.0F, 88, 10.9F), PdfTextAlignment.Right);
					overlayText.PrintText4(page, prw2.Local2IncomeTax.DecimalToStringForPdf(), new RectangleF(114, 357.0F, 88, 10.9F), PdfTextAlignment.Right);
					overlayText.PrintText4(page, prw2.Local2Name, new RectangleF(207, 357.0F, 89, 10.9F), PdfTextAlignment.Center);
				}
			}

			// Box 12 groups map to page indexes: A-D on 0, E-H on 1 and I-L on 2. Any other
			// pageNbr prints no Box 12.
			switch (pageNbr) {
				case 0: //Page 1
					PrintBox12(prw2.Box12ACode, prw2.Box12AAmt, prw2.Box12BCode, prw2.Box12BAmt, prw2.Box12CCode, prw2.Box12CAmt, prw2.Box12DCode, prw2.Box12DAmt);
					break;
				case 1: //Page 2
					PrintBox12(prw2.Box12ECode, prw2.Box12EAmt, prw2.Box12FCode, prw2.Box12FAmt, prw2.Box12GCode, prw2.Box12GAmt, prw2.Box12HCode, prw2.Box12HAmt);
					break;
				case 2://Page 3
					PrintBox12(prw2.Box12ICode, prw2.Box12IAmt, prw2.Box12JCode, prw2.Box12JAmt, prw2.Box12KCode, prw2.Box12KAmt, prw2.Box12LCode, prw2.Box12LAmt);
					break;
			}

			// From 2026 the Box 14 rows follow the same page split as Box 12, and the Ttoc values
			// join the first page.
			if (year >= 2026) {
				switch (pageNbr) {
					case 0:
						// Rows A-D use the four-row call. The optional E and F parameters stay
						// null, so those rows are skipped.
						PrintBox14(prw2.OtherACode, prw2.OtherAAmt, prw2.OtherBCode, prw2.OtherBAmt, prw2.OtherCCode, prw2.OtherCAmt, prw2.OtherDCode, prw2.OtherDAmt);
						// A Ttoc of zero prints as "000", because ToString would give a single
						// "0". Null prints nothing.
						if (prw2.Ttoc.HasValue) {
							int ttoc = prw2.Ttoc.GetValueOrDefault();
							string ttocStr = ttoc == 0 ? "000" : ttoc.ToString(NumberFormatInfo.InvariantInfo);
							overlayText.PrintText4(page, ttocStr, new RectangleF(88, 292F, 60F, 17), PdfTextAlignment.Center);
						}
						// Ttoc2 follows the same zero rule as Ttoc and prints 57 points to its
						// right.
						if (prw2.Ttoc2.HasValue) {
							int ttoc2 = prw2.Ttoc2.GetValueOrDefault();
							string ttocStr2 = ttoc2 == 0 ? "000" : ttoc2.ToString(NumberFormatInfo.InvariantInfo);
							overlayText.PrintText4(page, ttocStr2, new RectangleF(145, 292F, 60F, 17), PdfTextAlignment.Center);
						}
						break;

					case 1:
						// Rows E-H go on the second page, matching the check in CreateW24UpFiles
						// that adds that page when OtherECode is set.
						PrintBox14(prw2.OtherECode, prw2.OtherEAmt, prw2.OtherFCode, prw2.OtherFAmt, prw2.OtherGCode, prw2.OtherGAmt, prw2.OtherHCode, prw2.OtherHAmt);
						break;

					case 2:
						// Rows I-L go on the third page, which CreateW24UpFiles adds from 2026
						// when OtherICode is set.
						PrintBox14(prw2.OtherICode, prw2.OtherIAmt, prw2.OtherJCode, prw2.OtherJAmt, prw2.OtherKCode, prw2.OtherKAmt, prw2.OtherLCode, prw2.OtherLAmt);
						break;
				}
			} else {
				// Before 2026 Box 14 has six rows (A-F), all on the first page. Rows E and F
				// therefore never trigger a second page for those years.
				if (pageNbr == 0) {
					PrintBox14(prw2.OtherACode, prw2.OtherAAmt, prw2.OtherBCode, prw2.OtherBAmt, prw2.OtherCCode, prw2.OtherCAmt, prw2.OtherDCode, prw2.OtherDAmt,
						prw2.OtherECode, prw2.OtherEAmt, prw2.OtherFCode, prw2.OtherFAmt);
				}
			}

			// Document-management output keeps the bare template, with no year stamp and no "Copy
			// Only" watermark.
			if (prevYear && !isForDocManage) {
				// A thin pen and a 16.2-point bold Helvetica are set for the year, which is
				// printed left-aligned in the header area.
				overlayText.Pen = new PdfPen(Color.Black, 0.05F);
				// Pen and Font are left changed after this point, so nothing may print after the
				// stamp unless they are reset.
				overlayText.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 16.2F, PdfFontStyle.Bold);
				overlayText.PrintText4(page, year.ToString(), new RectangleF(213, 14.5F, 45, 25), PdfTextAlignment.Left);
				// The watermark is drawn last, over all field text on the page.
				AddWatermarkW4Up(page);
			}

			// The four Box 12 rows are at fixed heights. Rows whose code is empty are skipped, so
			// an amount without a code never prints.
			void PrintBox12(string code12A, decimal? amt12A, string code12B, decimal? amt12B, string code12C, decimal? amt12C, string code12D, decimal? amt12D) {
				// Rows sit at fixed y values of 241, 259.5, 277 and 295, about 18 points apart.
				// They take no page offset because a 4-up page holds one employee.
				PrintBox12Row(code12A, amt12A, 241F);
				PrintBox12Row(code12B, amt12B, 259.5F);
				PrintBox12Row(code12C, amt12C, 277F);
				PrintBox12Row(code12D, amt12D, 295F);
			}

			// The code is centered in an 18.5-point box at x 213, and the amount is right-aligned
			// in the 64.5-point box that follows at x 231.5.
			void PrintBox12Row(string code, decimal? amount, float y) {
				if (string.IsNullOrEmpty(code)) { return; }
				overlayText.PrintText4(page, code, new RectangleF(213, y, 18.5F, 10.9F), PdfTextAlignment.Center);
				overlayText.PrintText4(page, amount.DecimalToStringForPdf(), new RectangleF(231.5F, y, 64.5F, 10.9F), PdfTextAlignment.Right);
			}

			// Rows are 8 points apart from y 256 to 296. Example: rows A-D print at 256, 264, 272
			// and 280, and the pre-2026 call adds E at 288 and F at 296.
			void PrintBox14(string code14A, decimal? amt14A, string code14B, decimal? amt14B, string code14C, decimal? amt14C, string code14D, decimal? amt14D,
				string code14E = null, decimal? amt14E = null, string code14F = null, decimal? amt14F = null) {
				// Box 14 uses a smaller font, and the caller's font is restored afterwards so
				// later text keeps its size.
				PdfFont previousFont = overlayText.Font;
				overlayText.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 6, PdfFontStyle.Bold);
				PrintBox14Row(code14A, amt14A, 256F);
				PrintBox14Row(code14B, amt14B, 264F);
				PrintBox14Row(code14C, amt14C, 272F);
				PrintBox14Row(code14D, amt14D, 280F);
				PrintBox14Row(code14E, amt14E, 288F);
				PrintBox14Row(code14F, amt14F, 296F);
				overlayText.Font = previousFont;
			}

			// The code is right-aligned in a box ending at x 153, and the amount is left-aligned
			// from x 155, so the two meet near the middle.
			void PrintBox14Row(string code, decimal? amount, float y) {
				if (string.IsNullOrEmpty(code)) { return; }
				overlayText.PrintText4(page, code, new RectangleF(91, y, 62, 8), PdfTextAlignment.Right);
				overlayText.PrintText4(page, amount.DecimalToStringForPdf(), new RectangleF(155, y, 67, 8), PdfTextAlignment.Left);
			}

		}

		/// <summary>
		/// Draws four large, mostly transparent, rotated "Copy Only" strings, one per quarter of
		/// the 4-up sheet.
		/// </summary>
		private static void AddWatermarkW4Up(PdfPage page) {
			// After Save, a transparency of 0.15 and a rotation of -50 degrees are set, and they
			// apply to all four strings. The points are given in the rotated coordinate system, so
			// they do not read directly as page positions.
			PdfGraphics graphics = page.Graphics;
			PdfFont fontL = new PdfStandardFont(PdfFontFamily.Helvetica, 70);
			graphics.Save();
			graphics.SetTransparency(0.15f);
			graphics.RotateTransform(-50);
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-200f, 200f));
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-500f, 450f));
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-310f, 675f));
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-10f, 427f));
			graphics.Save();
		}
		/// <summary>
		/// Same steps as the 4-up watermark, but with a 90-point font, a -45 degree rotation and a
		/// single string for the one-page transmittal.
		/// </summary>
		private static void AddWatermarkW3(PdfPage page) {
			PdfGraphics graphics = page.Graphics;
			PdfFont fontL = new PdfStandardFont(PdfFontFamily.Helvetica, 90);
			graphics.Save();
			graphics.SetTransparency(0.15f);
			graphics.RotateTransform(-45);
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-150f, 300f));
			graphics.Save();
		}
		/// <summary>
		/// Two watermark strings, one for each W-2 half of the sheet.
		/// </summary>
		private static void AddWatermarkW2(PdfPage page) {
			// Same font and rotation as the W-3 watermark. The second string is offset by -270,
			// +280 in the rotated space so that the two halves each get one.
			PdfGraphics graphics = page.Graphics;
			PdfFont fontL = new PdfStandardFont(PdfFontFamily.Helvetica, 90);
			graphics.Save();
			graphics.SetTransparency(0.15f);
			graphics.RotateTransform(-45);
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-150f, 300f));
			graphics.DrawString("Copy Only", fontL, PdfPens.Gray, PdfBrushes.Gray, new PointF(-420f, 580f));
			graphics.Save();
		}
		/// <summary>
		/// Lays two W-2 halves on each letter sheet: the top half at offset 0 and the bottom half
		/// at 396 points. A half can be a continuation page of the same employee. Example: employee
		/// A needs two pages and employee B one. Sheet 1 then holds A page 1 over A page 2, and
		/// sheet 2 holds B page 1 with the bottom half empty.
		/// </summary>
		private static SynchronizedObservableCollection<PdfForm> CreateW2File(int year, SynchronizedObservableCollection<PRW2> calculatedW2DataList, bool isCopyA) {
			// Unlike the 4-up builder, each output file is one sheet that can mix two employees or
			// two pages of one employee, and there is no instructions page or document-management
			// option. Example: employee A with three pages and employee B with one give sheet 1
			// with A0 over A1, then sheet 2 with A2 over B0.
			bool wasATemplate = false;
			SynchronizedObservableCollection<PdfForm> pdfForms = new SynchronizedObservableCollection<PdfForm>();
			// This year-named Copy A path is the one checked when isCopyA is true. The Copy 1
			// branch replaces it before any check.
			string fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W2 Form (A) " + year + FileExtension);
			// Copy A and Copy 1 use different templates, each with its own generic fallback.
			if (isCopyA) {
				if (!File.Exists(fileName)) {
					fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W2 Form (A) Template.pdf");
					if (!File.Exists(fileName)) { return pdfForms; }
					wasATemplate = true;
				}
			} else {
				fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W2 Form (A) Copy 1 " + year + FileExtension);
				if (!File.Exists(fileName)) {
					fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W2 Form (A) Copy 1 Template.pdf"); ;
					if (!File.Exists(fileName)) { return pdfForms; }
					wasATemplate = true;
				}
			}
			// The template stays open across all sheets, and every sheet imports its page 0
			// afresh.
			using (PdfLoadedDocument loadedDocument = new PdfLoadedDocument(fileName, true)) {
				// pageNbr, like w2Index, is shared with AdvanceToNextW2Page through closure and
				// carries over between sheets. A continuation page can therefore start the next
				// sheet's top half.
				int pageNbr = 0;
				// w2Index is advanced only by AdvanceToNextW2Page, not by the for statement.
				for (int w2Index = 0; w2Index < calculatedW2DataList.Count;) {
					// The random output name is chosen before the sheet is filled. It is used
					// after the document is disposed, when the PdfForm is built.
					string outputFileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
						Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
					using (PdfDocument doc = new PdfDocument()) {

						doc.PageSettings.Size = PdfPageSize.Letter;
						doc.PageSettings.Margins.All = 0;
						// Both halves draw on this one imported page. The bottom half differs only
						// by the 396 offset passed to FillW2Page.
						PdfPage page = doc.ImportPage(loadedDocument, 0);

						// The top half always has a record to print, because the loop condition
						// keeps w2Index in range.
						FillW2Page(page, 0f, calculatedW2DataList[w2Index], pageNbr, year);
						AdvanceToNextW2Page();

						// The first call may have moved past the last employee, which leaves the
						// bottom half blank.
						if (w2Index < calculatedW2DataList.Count) {
							FillW2Page(page, 396f, calculatedW2DataList[w2Index], pageNbr, year);
							AdvanceToNextW2Page();
						}

						// The year goes into both halves, about 392 points apart, matching the 396
						// half-sheet offset.
						if (wasATemplate) {
							CogPdfTextOverlayElement overlayText = new CogPdfTextOverlayElement {
								Pen = new PdfPen(Color.Black, 0.01F), Font = new PdfStandardFont(PdfFontFamily.Courier, 19.9F)
							};
							overlayText.PrintText(page, year.ToString(), new RectangleF(292, 338F, 69, 27), PdfTextAlignment.Left);
							overlayText.PrintText(page, year.ToString(), new RectangleF(297, 730F, 69, 27), PdfTextAlignment.Left);
							// Copy A and Copy 1 have no document-management flag, so output from a
							// generic template is stamped and watermarked here in every case.
							AddWatermarkW2(page);
						}

						doc.Save(outputFileName);
						doc.Close(true);
					}
					// The employee number is left empty because a sheet may hold two employees.
					// The date is December 31 of the tax year.
					PdfForm pdfForm = GetPdfFormFromDocument(string.Empty, isCopyA ? PdfFormType.Fw2CopyA : PdfFormType.Fw2Copy1, new DateTime(year, 12, 31),
						outputFileName);
					pdfForms.Add(pdfForm);

					// Moves to the next page of the same employee when slot E (or I) or, from
					// 2026, Box 14 row E (or I) is used. Otherwise it resets to page 0 of the next
					// employee. Page index 2 always moves on.
					void AdvanceToNextW2Page() {
						// The checks read the record at w2Index before it moves, which is the
						// employee whose page was just printed.
						switch (pageNbr) {
							case 0:
								// Example for 2025: a set Box12ECode moves to page 1 of the same
								// employee, whatever OtherECode holds. From 2026 a set OtherECode
								// alone also does.
								if (!string.IsNullOrEmpty(calculatedW2DataList[w2Index].Box12ECode) ||
									(year >= 2026 && !string.IsNullOrEmpty(calculatedW2DataList[w2Index].OtherECode))) {
									//Next page is used
									pageNbr++;
								} else {
									pageNbr = 0;
									w2Index++;
								}
								break;
							case 1:
								// Page 1 leads to page 2 only when slot I, or from 2026 Box 14 row
								// I, is set. Otherwise the next employee starts at page 0.
								if (!string.IsNullOrEmpty(calculatedW2DataList[w2Index].Box12ICode) ||
										(year >= 2026 && !string.IsNullOrEmpty(calculatedW2DataList[w2Index].OtherICode))) {
									//Next page is used
									pageNbr++;
								} else {
									pageNbr = 0;
									w2Index++;
								}
								break;
							// No fourth page exists, so after page 2 the next employee starts
							// regardless of any other fields.
							case 2:
								pageNbr = 0;
								w2Index++;
								break;
						}
					}
				}
				// Closed after the last sheet, once every sheet has been saved.
				loadedDocument.Close(true);
				return pdfForms;
			}
		}

		/// <summary>
		/// fpos is the vertical offset of the half being filled: 0 for the top, 396 for the bottom.
		/// Every y coordinate adds it.
		/// </summary>
		private static void FillW2Page(PdfPage page, float fpos, PRW2 employee, int pageNbr, int year) {
			// Helvetica 12 with middle vertical alignment is used for names and addresses. The
			// numbers later switch to a new Courier element.
			CogPdfTextOverlayElement overlayText = new CogPdfTextOverlayElement {
				Font = new PdfStandardFont(PdfFontFamily.Helvetica, 12),
				StringFormat = new PdfStringFormat { Alignment = PdfTextAlignment.Left, LineAlignment = PdfVerticalAlignment.Middle }
			};

			// As on the 4-up page, a lone blank is printed first, here at the top-left of the half
			// being filled.
			overlayText.PrintText(page, " ", new RectangleF(10, 10 + fpos, 24, 17), PdfTextAlignment.Center);
			overlayText.PrintText(page, employee.EmployeerName, new RectangleF(48, 92 + fpos, 280, 15), PdfTextAlignment.Left);

			// Employer address lines print 15 points apart from y 107 plus fpos, and only the
			// first three are used.
			string[] employerAddrLines = StringExtensions.BuildAddressLines(employee.EmployeerAddr1, employee.EmployeerAddr2, employee.EmployeerCity, employee.EmployeerState, employee.EmployeerZip);
			if (employerAddrLines.Length > 0) {
				overlayText.PrintText(page, employerAddrLines[0], new RectangleF(58.2F, 107 + fpos, 270, 15), PdfTextAlignment.Left);
			}
			if (employerAddrLines.Length > 1) {
				overlayText.PrintText(page, employerAddrLines[1], new RectangleF(58.2F, 122 + fpos, 270, 15), PdfTextAlignment.Left);
			}
			if (employerAddrLines.Length > 2) {
				overlayText.PrintText(page, employerAddrLines[2], new RectangleF(58.2F, 137 + fpos, 270, 15), PdfTextAlignment.Left);
			}

			// First name and middle initial share one box and the last name has its own, both on
			// the same row.
			overlayText.PrintText(page, employee.FirstName + " " + employee.MI, new RectangleF(39, 187.3f + fpos, 132, 17), PdfTextAlignment.Left);
			overlayText.PrintText(page, employee.LastName, new RectangleF(175, 187.3f + fpos, 132, 17), PdfTextAlignment.Left);

			// Employee address lines start at y 212 plus fpos, with 16 points between them.
			string[] employeeAddrLines = StringExtensions.BuildAddressLines(employee.Addr1, employee.Addr2, employee.City, employee.State, employee.Zip);
			if (employeeAddrLines.Length > 0) {
				overlayText.PrintText(page, employeeAddrLines[0], new RectangleF(48F, 212 + fpos, 280, 15), PdfTextAlignment.Left);
			}
			if (employeeAddrLines.Length > 1) {
				overlayText.PrintText(page, employeeAddrLines[1], new RectangleF(48, 228 + fpos, 280, 15), PdfTextAlignment.Left);
			}
			if (employeeAddrLines.Length > 2) {
				overlayText.PrintText(page, employeeAddrLines[2], new RectangleF(48, 244 + fpos, 280, 15), PdfTextAlignment.Left);
			}

			// Helvetica 9 is used for the locality names, which sit in a narrow 49-point box at x
			// 527.
			overlayText.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 9);
			// Local names print even when empty here. Their amounts below print only when the name
			// is set.
			overlayText.PrintText(page, employee.Local1Name, new RectangleF(527, 296 + fpos, 49, 17), PdfTextAlignment.Center);
			overlayText.PrintText(page, employee.Local2Name, new RectangleF(527, 319.5f + fpos, 49, 17), PdfTextAlignment.Center);

			// Numeric and ID fields switch to Courier with tightened spacing. The earlier element
			// is replaced, not reused.
			overlayText = new CogPdfTextOverlayElement {
				Font = new PdfStandardFont(PdfFontFamily.Courier, 12),
				StringFormat = new PdfStringFormat { Alignment = PdfTextAlignment.Left, LineAlignment = PdfVerticalAlignment.Middle, ParagraphIndent = 0F, CharacterSpacing = -0.4f }
			};

			// EIN and SSN print on every page of an employee, so continuation halves still
			// identify the employee.
			overlayText.PrintText(page, employee.EmployeerID, new RectangleF(39, 67f + fpos, 289, 17), PdfTextAlignment.Center);
			overlayText.PrintText(page, employee.SSN, new RectangleF(154, 43f + fpos, 124, 17), PdfTextAlignment.Center);

			// Wage and tax amounts print on page 0 only. Example: on the bottom half, the Box 1
			// amount lands at y 67 + 396 = 463.
			if (pageNbr == 0) {
				overlayText.PrintText(page, employee.WagesTipsOther.DecimalToStringForPdf("F2"), new RectangleF(334, 67f + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.SocSecWages.DecimalToStringForPdf("F2"), new RectangleF(334, 91f + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.MedicareWages.DecimalToStringForPdf("F2"), new RectangleF(334, 114.5f + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.FIT.DecimalToStringForPdf("F2"), new RectangleF(456, 67f + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.SocSecWithheld.DecimalToStringForPdf("F2"), new RectangleF(456, 91f + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.MedicareWithheld.DecimalToStringForPdf("F2"), new RectangleF(456, 114.5f + fpos, 113, 17), PdfTextAlignment.Right);
			}

			// The employee number also prints on every page, outside the page-0 block.
			overlayText.PrintText(page, employee.EmpNbr, new RectangleF(39, 163 + fpos, 289, 17), PdfTextAlignment.Center);

			if (pageNbr == 0) {
				overlayText.PrintText(page, employee.SocSecTips.DecimalToStringForPdf("F2"), new RectangleF(334, 139 + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.AllocatedTips.DecimalToStringForPdf("F2"), new RectangleF(456, 139 + fpos, 113, 17), PdfTextAlignment.Right);
				// This box at x 334 on the dependent-care row is printed with an empty string, so
				// it stays blank.
				overlayText.PrintText(page, string.Empty, new RectangleF(334, 163 + fpos, 113, 17), PdfTextAlignment.Right);
				overlayText.PrintText(page, employee.DependentCareBene.DecimalToStringForPdf("F2"), new RectangleF(456, 163 + fpos, 113, 17), PdfTextAlignment.Right);

				// From 2026 the template moves these boxes up, so a different y is used for each
				// layout.
				float cbY = year < 2026 ? 187.3f : 175f;
				overlayText.PrintText(page, employee.NonClassifiedPlans.DecimalToStringForPdf("F2"), new RectangleF(334, cbY + fpos, 113, 17), PdfTextAlignment.Right);
				// Example for 2026 on the bottom half: the three check boxes print at y 201.3 +
				// 396 = 597.3, at x 353, 384 and 415.
				cbY = year < 2026 ? 215f : 201.3f;
				overlayText.PrintText(page, employee.StatutoryEmp.GetValueOrDefault() ? "X" : string.Empty, new RectangleF(353, cbY + fpos, 24, 17), PdfTextAlignment.Center);
				overlayText.PrintText(page, employee.RetirementPlan.GetValueOrDefault() ? "X" : string.Empty, new RectangleF(384, cbY + fpos, 24, 17), PdfTextAlignment.Center);
				overlayText.PrintText(page, employee.ThirdParySickPay.GetValueOrDefault() ? "X" : string.Empty, new RectangleF(415, cbY + fpos, 24, 17), PdfTextAlignment.Center);

				// State and local lines sit at y 296 and 319.5 plus fpos. Each line prints only
				// when its state code or locality name is set.
				if (!string.IsNullOrEmpty(employee.State1Code)) {
					overlayText.PrintText(page, employee.State1Code, new RectangleF(39, 296 + fpos, 24, 17), PdfTextAlignment.Center);
					overlayText.PrintText(page, employee.EmployeerStateID1, new RectangleF(67, 296 + fpos, 126, 17), PdfTextAlignment.Center); ;
					overlayText.PrintText(page, employee.State1WagesTips.DecimalToStringForPdf(), new RectangleF(196, 296 + fpos, 80, 17), PdfTextAlignment.Right);
					overlayText.PrintText(page, employee.State1IncomeTax.DecimalToStringForPdf(), new RectangleF(282.5F, 296 + fpos, 73.5F, 17), PdfTextAlignment.Right);
				}
				if (!string.IsNullOrEmpty(employee.State2Code)) {
					overlayText.PrintText(page, employee.State2Code, new RectangleF(39, 319.5f + fpos, 24, 17), PdfTextAlignment.Center);
					overlayText.PrintText(page, employee.EmployeerStateID2, new RectangleF(67, 319.5f + fpos, 126, 17), PdfTextAlignment.Center);
					overlayText.PrintText(page, employee.State2WagesTips.DecimalToStringForPdf(), new RectangleF(196, 319.5f + fpos, 80, 17), PdfTextAlignment.Right);
					overlayText.PrintText(page, employee.State2IncomeTax.DecimalToStringForPdf(), new RectangleF(282.5F, 319.5f + fpos, 73.5F, 17), PdfTextAlignment.Right);
				}
				// Local amounts use the columns at x 362 and 448; their names were printed earlier
				// in Helvetica.
				if (!string.IsNullOrEmpty(employee.Local1Name)) {
					overlayText.PrintText(page, employee.Local1WagesTips.DecimalToStringForPdf(), new RectangleF(362, 296 + fpos, 80, 17), PdfTextAlignment.Right);
					overlayText.PrintText(page, employee.Local1IncomeTax.DecimalToStringForPdf(), new RectangleF(448f, 296 + fpos, 73F, 17), PdfTextAlignment.Right);
				}
				if (!string.IsNullOrEmpty(employee.Local2Name)) {
					overlayText.PrintText(page, employee.Local2WagesTips.DecimalToStringForPdf(), new RectangleF(362, 319.5f + fpos, 80, 17), PdfTextAlignment.Right);
					overlayText.PrintText(page, employee.Local2IncomeTax.DecimalToStringForPdf(), new RectangleF(448f, 319.5f + fpos, 73F, 17), PdfTextAlignment.Right);
				}
			}

			// Same page-to-slot mapping as on the 4-up form: A-D on page 0, E-H on 1 and I-L on 2.
			switch (pageNbr) {
				case 0: //Page 1
					PrintBox12(employee.Box12ACode, employee.Box12AAmt, employee.Box12BCode, employee.Box12BAmt, employee.Box12CCode, employee.Box12CAmt,
						employee.Box12DCode, employee.Box12DAmt);
					break;
				case 1: //Page 2
					PrintBox12(employee.Box12ECode, employee.Box12EAmt, employee.Box12FCode, employee.Box12FAmt, employee.Box12GCode, employee.Box12GAmt,
						employee.Box12HCode, employee.Box12HAmt);
					break;
				case 2://Page 3
					PrintBox12(employee.Box12ICode, employee.Box12IAmt, employee.Box12JCode, employee.Box12JAmt, employee.Box12KCode, employee.Box12KAmt,
						employee.Box12LCode, employee.Box12LAmt);
					break;
			}

			if (year >= 2026) {
				// From 2026 Box 14 sits 9 points higher. With fpos 396, the first row lands at 396
				// - 9 + 236.2 = 623.2.
				float fpos12 = fpos - 9F;

				switch (pageNbr) {
					case 0:
						PrintBox14(fpos12, employee.OtherACode, employee.OtherAAmt, employee.OtherBCode, employee.OtherBAmt, employee.OtherCCode, employee.OtherCAmt,
							employee.OtherDCode, employee.OtherDAmt);
						// Ttoc and Ttoc2 use fpos, not the shifted fpos12, and follow the same
						// "000" rule for zero as the 4-up form.
						if (employee.Ttoc.HasValue) {
							int ttoc = employee.Ttoc.GetValueOrDefault();
							string ttocStr = ttoc == 0 ? "000" : ttoc.ToString(NumberFormatInfo.InvariantInfo);
							overlayText.PrintText(page, ttocStr, new RectangleF(332, 272F + fpos, 60F, 17), PdfTextAlignment.Center);
						}
						if (employee.Ttoc2.HasValue) {
							int ttoc2 = employee.Ttoc2.GetValueOrDefault();
							string ttocStr2 = ttoc2 == 0 ? "000" : ttoc2.ToString(NumberFormatInfo.InvariantInfo);
							overlayText.PrintText(page, ttocStr2, new RectangleF(390, 272F + fpos, 60F, 17), PdfTextAlignment.Center);
						}
						break;

					case 1:
						PrintBox14(fpos12, employee.OtherECode, employee.OtherEAmt, employee.OtherFCode, employee.OtherFAmt, employee.OtherGCode, employee.OtherGAmt,
							employee.OtherHCode, employee.OtherHAmt);
						break;

					case 2:
						PrintBox14(fpos12, employee.OtherICode, employee.OtherIAmt, employee.OtherJCode, employee.OtherJAmt, employee.OtherKCode, employee.OtherKAmt,
							employee.OtherLCode, employee.OtherLAmt);
						break;
				}

			} else {
				if (pageNbr == 0) {
					// Before 2026, all six Box 14 rows print on the first page at the unshifted
					// offset.
					PrintBox14(fpos, employee.OtherACode, employee.OtherAAmt, employee.OtherBCode, employee.OtherBAmt, employee.OtherCCode, employee.OtherCAmt,
						employee.OtherDCode, employee.OtherDAmt, employee.OtherECode, employee.OtherEAmt, employee.OtherFCode, employee.OtherFAmt);
				}
			}

			// Box 12 rows use the same y values for every year, unlike Box 14 and the check boxes.
			void PrintBox12(string code12A, decimal? amt12A, string code12B, decimal? amt12B, string code12C, decimal? amt12C, string code12D, decimal? amt12D) {
				PrintBox12Row(code12A, amt12A, 187.3f);
				PrintBox12Row(code12B, amt12B, 212f);
				PrintBox12Row(code12C, amt12C, 235f);
				PrintBox12Row(code12D, amt12D, 260f);
			}

			// This helper adds fpos itself, whereas PrintBox14Row receives y values that already
			// contain it.
			void PrintBox12Row(string code, decimal? amount, float y) {
				if (string.IsNullOrEmpty(code)) { return; }
				overlayText.PrintText(page, code, new RectangleF(454, y + fpos, 36, 17), PdfTextAlignment.Center);
				overlayText.PrintText(page, amount.DecimalToStringForPdf(), new RectangleF(492, y + fpos, 77, 17), PdfTextAlignment.Right);
			}

			// yPos is fpos or fpos12, as chosen by the caller. Helvetica 7 is set for the rows and
			// the previous font is restored afterwards, so the Courier 12 text printed after it is
			// unaffected.
			void PrintBox14(float yPos, string code14A, decimal? amt14A, string code14B, decimal? amt14B, string code14C, decimal? amt14C, string code14D, decimal? amt14D,
				string code14E = null, decimal? amt14E = null, string code14F = null, decimal? amt14F = null) {
				PdfFont previousFont = overlayText.Font;
				overlayText.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 7);
				// Rows are spaced 8.5 points apart; PrintBox14Row receives absolute y values
				// already including the offset.
				float topY = yPos + 236.2f;
				// Example for 2025 on the top half: topY is 236.2, so rows A-F land at 236.2,
				// 244.7, 253.2, 261.7, 270.2 and 278.7.
				PrintBox14Row(code14A, amt14A, topY);
				PrintBox14Row(code14B, amt14B, topY + 8.5f);
				PrintBox14Row(code14C, amt14C, topY + 17f);
				PrintBox14Row(code14D, amt14D, topY + 25.5f);
				PrintBox14Row(code14E, amt14E, topY + 34f);
				PrintBox14Row(code14F, amt14F, topY + 42.5f);
				overlayText.Font = previousFont;
			}

			// The code is right-aligned in a box ending at x 404, and the amount is left-aligned
			// from x 406.
			void PrintBox14Row(string code, decimal? amount, float y) {
				if (string.IsNullOrEmpty(code)) { return; }
				overlayText.PrintText(page, code, new RectangleF(324, y, 80, 10), PdfTextAlignment.Right);
				overlayText.PrintText(page, amount.DecimalToStringForPdf(), new RectangleF(406, y, 67, 10), PdfTextAlignment.Left);
			}
		}


		/// <summary>
		/// Builds the single transmittal page. If w3Rec is null or has no EIN, the page is still
		/// saved and returned, but carries only the template content.
		/// </summary>
		private static SynchronizedObservableCollection<PdfForm> CreateW3File(int year, W3Record w3Rec) {
			// Returns an empty collection when neither template exists, and otherwise exactly one
			// form, whether or not any field text was printed.
			SynchronizedObservableCollection<PdfForm> pdfForms = new SynchronizedObservableCollection<PdfForm>();

			bool wasATemplate = false;
			string fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W3 Form " + year + FileExtension);
			if (!File.Exists(fileName)) {
				fileName = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W3 Form Template.pdf");
				if (!File.Exists(fileName)) { return pdfForms; }
				wasATemplate = true;
			}

			using (PdfLoadedDocument loadedDocument = new PdfLoadedDocument(fileName, true)) {
				using (PdfDocument doc = new PdfDocument()) {

					doc.PageSettings.Size = PdfPageSize.Letter;
					doc.PageSettings.Margins.All = 0;
					PdfPage page = doc.ImportPage(loadedDocument, 0);
					CogPdfTextOverlayElement overlayText = new CogPdfTextOverlayElement {
						Font = new PdfStandardFont(PdfFontFamily.Courier, 12),
						StringFormat = new PdfStringFormat { Alignment = PdfTextAlignment.Left, LineAlignment = PdfVerticalAlignment.Middle, ParagraphIndent = 0F, CharacterSpacing = -0.4f }
					};
					// A lone blank is printed first, in the same box that the EIN check below
					// reuses.
					overlayText.PrintText(page, " ", new RectangleF(99, 43, 114, 17), PdfTextAlignment.Center);
					// All field text depends on a non-empty EmployerIdentificationNumber. With a
					// null w3Rec the null-conditional gives null, so the block is skipped.
					if (!string.IsNullOrEmpty(w3Rec?.EmployerIdentificationNumber)) {
						// An empty string goes into the same box as the blank above, so nothing
						// visible is added there.
						overlayText.PrintText(page, string.Empty, new RectangleF(99, 43, 114, 17), PdfTextAlignment.Center);
						// Each payer kind marks one check box. A kind not listed here throws
						// before anything is saved.
						switch (w3Rec.KindOfPayer) {
							// Each payer kind marks its box in one of four x columns (117, 153.5,
							// 189.5 or 225) on one of two rows, y 68.5 or 92.5.
							case EmploymentCodeEnum.PENS:
								overlayText.PrintText(page, "X", new RectangleF(189.5F, 68.5F, 20, 17), PdfTextAlignment.Center);
								break;
							case EmploymentCodeEnum.CT:
								overlayText.PrintText(page, "X", new RectangleF(153.50F, 92.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case EmploymentCodeEnum.CF:
								overlayText.PrintText(page, "X", new RectangleF(153.50F, 68.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case EmploymentCodeEnum.CFP:
								overlayText.PrintText(page, "X", new RectangleF(189.50F, 92.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case EmploymentCodeEnum.MCR:
								overlayText.PrintText(page, "X", new RectangleF(117, 92.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case EmploymentCodeEnum.RCT:
								overlayText.PrintText(page, "X", new RectangleF(225, 68.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case EmploymentCodeEnum.T:
								overlayText.PrintText(page, "X", new RectangleF(117, 68.50F, 20, 17), PdfTextAlignment.Center);
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
						// A kind of employer not listed here leaves every employer box unmarked.
						switch (w3Rec.KindOfEmployer) {
							case KindOfEmployerEnum.NONE:
								overlayText.PrintText(page, "X", new RectangleF(468F, 92.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case KindOfEmployerEnum.EIN_ONLY:
								overlayText.PrintText(page, "X", new RectangleF(362F, 92.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case KindOfEmployerEnum.STATE_EIN:
								overlayText.PrintText(page, "X", new RectangleF(414F, 67.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case KindOfEmployerEnum.STATE_TAX_ONLY:
								overlayText.PrintText(page, "X", new RectangleF(414F, 92.50F, 20, 17), PdfTextAlignment.Center);
								break;
							case KindOfEmployerEnum.NONPROFIT:
								overlayText.PrintText(page, "X", new RectangleF(362F, 67.50F, 20, 17), PdfTextAlignment.Center);
								break;
						}
						// ThirdPartySick is a plain bool. False prints an empty string, which
						// leaves the box unmarked.
						overlayText.PrintText(page, w3Rec.ThirdPartySick ? "X" : string.Empty, new RectangleF(535F, 92.50F, 20, 17), PdfTextAlignment.Center);

						// A count of zero is left blank rather than printed as "0".
						if (w3Rec.NumberOfW2 != 0) {
							overlayText.PrintText(page, w3Rec.NumberOfW2.ToString(), new RectangleF(38, 115, 111, 17), PdfTextAlignment.Center);
						}
						// The box beside the W-2 count is printed with an empty string.
						overlayText.PrintText(page, string.Empty, new RectangleF(153, 115, 111, 17), PdfTextAlignment.Right);
						// Amount rows step down 24 points from y 115 to 307, with the left money
						// column at x 269 and the right one at x 424, both in "F2".
						overlayText.PrintText(page, w3Rec.WagesTipsOther.DecimalToStringForPdf("F2"), new RectangleF(269, 115, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.FederalIncomeTax.DecimalToStringForPdf("F2"), new RectangleF(424, 115, 146, 17), PdfTextAlignment.Right);

						overlayText.PrintText(page, w3Rec.SocialSecurityWages.DecimalToStringForPdf("F2"), new RectangleF(269, 139, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.SocialSecurityTax.DecimalToStringForPdf("F2"), new RectangleF(424, 139, 146, 17), PdfTextAlignment.Right);

						overlayText.PrintText(page, w3Rec.MedicareWages.DecimalToStringForPdf("F2"), new RectangleF(269, 163, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.MedicareTax.DecimalToStringForPdf("F2"), new RectangleF(424, 163, 146, 17), PdfTextAlignment.Right);

						overlayText.PrintText(page, w3Rec.SocialSecurityTips.DecimalToStringForPdf("F2"), new RectangleF(269, 187, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.AllocatedTips.DecimalToStringForPdf("F2"), new RectangleF(424, 187, 146, 17), PdfTextAlignment.Right);

						// The left box on this row gets an empty string, so it stays blank.
						overlayText.PrintText(page, string.Empty, new RectangleF(269, 211, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.DependentCareBenefits.DecimalToStringForPdf("F2"), new RectangleF(424, 211, 146, 17), PdfTextAlignment.Right);

						overlayText.PrintText(page, w3Rec.NonQualifiedPlans.DecimalToStringForPdf("F2"), new RectangleF(269, 235, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.DeferredCompensation.DecimalToStringForPdf("F2"), new RectangleF(424, 235, 146, 17), PdfTextAlignment.Right);

						overlayText.PrintText(page, w3Rec.ForThirdPartySickPay.DecimalToStringForPdf("F2"), new RectangleF(269, 259, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, string.Empty, new RectangleF(424, 259, 146, 17), PdfTextAlignment.Right);

						// This amount spans both money columns in a single 301-point box.
						overlayText.PrintText(page, w3Rec.IncomeTaxWithheldByThirdPartySickPay.DecimalToStringForPdf("F2"), new RectangleF(269, 283, 301, 17),
							PdfTextAlignment.Right);

						overlayText.PrintText(page, w3Rec.LocalWagesTips.DecimalToStringForPdf("F2"), new RectangleF(269, 307F, 146, 17),
							PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.LocalIncomeTax.DecimalToStringForPdf("F2"), new RectangleF(424, 307F, 146, 17),
							PdfTextAlignment.Right);

						// The telephone number goes right-aligned in the left money column. The
						// EIN, the other EIN and the fax number sit in the 226-point column at x
						// 38.
						overlayText.PrintText(page, w3Rec.EmployersTelephoneNumber, new RectangleF(269, 331, 146, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.EmployerIdentificationNumber, new RectangleF(38, 139, 226, 17), PdfTextAlignment.Center);
						overlayText.PrintText(page, w3Rec.OtherEinUsed, new RectangleF(38, 259, 226, 17), PdfTextAlignment.Center);
						overlayText.PrintText(page, w3Rec.EmployersFaxNumber, new RectangleF(38, 355, 226, 17), PdfTextAlignment.Center);

						// State amounts print in two 108-point boxes on the same row as the local
						// amounts.
						overlayText.PrintText(page, w3Rec.StateWagesTips.DecimalToStringForPdf("F2"), new RectangleF(38, 307, 108, 17), PdfTextAlignment.Right);
						overlayText.PrintText(page, w3Rec.StateIncomeTax.DecimalToStringForPdf("F2"), new RectangleF(153, 307, 108, 17), PdfTextAlignment.Right);

						// StateCode and EmployersStateId share one row, in boxes 39 and 183 points
						// wide.
						overlayText.PrintText(page, w3Rec.StateCode, new RectangleF(38, 283, 39, 17), PdfTextAlignment.Center);
						overlayText.PrintText(page, w3Rec.EmployersStateId, new RectangleF(81, 283, 183, 17), PdfTextAlignment.Center);

						// The signature date is today's date in the current culture's short
						// format. It is skipped when the kind of employer is NONE.
						if (w3Rec.KindOfEmployer != KindOfEmployerEnum.NONE) {
							overlayText.PrintText(page, DateTime.Today.ToShortDateString(), new RectangleF(492, 391, 85, 17), PdfTextAlignment.Left);
						}

						// Text fields switch from Courier to Helvetica, and the email address uses
						// a smaller size to fit its box.
						overlayText.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 12);
						// Replacing StringFormat drops the -0.4 character spacing, so the
						// Helvetica fields below use normal spacing.
						overlayText.StringFormat = new PdfStringFormat { Alignment = PdfTextAlignment.Left, LineAlignment = PdfVerticalAlignment.Middle };
						// Employer address lines are 17 points apart from y 187, and only the
						// first three are printed.
						string[] employerAddrLines = StringExtensions.BuildAddressLines(w3Rec.EmployerAddr1, w3Rec.EmployerAddr2, w3Rec.EmployerCity, w3Rec.EmployerState, w3Rec.EmployerZip);
						if (employerAddrLines.Length > 0) {
							overlayText.PrintText(page, employerAddrLines[0], new RectangleF(43, 187, 220, 17), PdfTextAlignment.Left);
						}
						if (employerAddrLines.Length > 1) {
							overlayText.PrintText(page, employerAddrLines[1], new RectangleF(43, 204, 220, 17), PdfTextAlignment.Left);
						}
						if (employerAddrLines.Length > 2) {
							overlayText.PrintText(page, employerAddrLines[2], new RectangleF(43, 221, 220, 17), PdfTextAlignment.Left);
						}

						// Name, contact person and contact title use Helvetica 12. The title box
						// sits on the signature row, left of the date.
						overlayText.PrintText(page, w3Rec.EmployersName, new RectangleF(38, 163, 226, 17), PdfTextAlignment.Center);
						overlayText.PrintText(page, w3Rec.EmployersContactPerson, new RectangleF(38, 331, 226, 17), PdfTextAlignment.Center);
						overlayText.PrintText(page, w3Rec.TitleOfContactPerson, new RectangleF(296, 391, 171, 17), PdfTextAlignment.Left);
						overlayText.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 9);
						overlayText.PrintText(page, w3Rec.EmployersEmailAddress, new RectangleF(269, 355, 304, 17), PdfTextAlignment.Center);

						// Unlike the W-2 forms, the W3 generic-template stamp and watermark do not
						// depend on document management.
						if (wasATemplate) {
							// The stamp uses Courier 20 just below the signature row. It sits
							// inside the EIN block, so a record without an EIN gets no stamp or
							// watermark, even from the generic template.
							overlayText.Font = new PdfStandardFont(PdfFontFamily.Courier, 20);
							overlayText.PrintText(page, year.ToString(), new RectangleF(379, 407.5F, 69, 27), PdfTextAlignment.Left);
							AddWatermarkW3(page);
						}
					}
					// The output name is chosen after filling, and the document is saved whether
					// or not the EIN block ran.
					string outputFileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
						Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
					doc.Save(outputFileName);
					doc.Close(true);

					// The form has no employee number, and its date is December 31 of the year.
					PdfForm pdfForm = GetPdfFormFromDocument(string.Empty, PdfFormType.Fw3, new DateTime(year, 12, 31), outputFileName);
					pdfForms.Add(pdfForm);
				}
				// The template is closed only after the single page has been saved.
				loadedDocument.Close(true);
				return pdfForms;
			}
		}

		/// <summary>
		/// Returns four sample records. The first two have every string set to empty; the last two
		/// fill every printed field with long text and large amounts.
		/// </summary>
		private static SynchronizedObservableCollection<PRW2> GetIrsApprovedData() {
			SynchronizedObservableCollection<PRW2> sampleRecords = new SynchronizedObservableCollection<PRW2>();
			// The first record sets every listed string to empty and leaves every amount, flag and
			// Ttoc unassigned.
			PRW2 check = new PRW2 {
				Addr1 = string.Empty,
				Addr2 = string.Empty,
				City = string.Empty,
				ControlNumber = string.Empty,
				EmployeerAddr1 = string.Empty,
				EmployeerAddr2 = string.Empty,
				EmployeerCity = string.Empty,
				EmployeerID = string.Empty,
				EmployeerName = string.Empty,
				EmployeerState = string.Empty,
				EmployeerStateID1 = string.Empty,
				EmployeerStateID2 = string.Empty,
				EmployeerStateID3 = string.Empty,
				EmployeerZip = string.Empty,
				EmpNbr = string.Empty,
				FirstName = string.Empty,
				ForeignCountryCode = string.Empty,
				LastName = string.Empty,
				Local1Name = string.Empty,
				Local2Name = string.Empty,
				Local3Name = string.Empty,
				MI = string.Empty,
				ModifiedBy = string.Empty,
				OtherACode = string.Empty,
				OtherBCode = string.Empty,
				OtherCCode = string.Empty,
				OtherDCode = string.Empty,
				OtherECode = string.Empty,
				OtherFCode = string.Empty,
				SSN = string.Empty,
				State = string.Empty,
				State1Code = string.Empty,
				State2Code = string.Empty,
				State3Code = string.Empty,
				Zip = string.Empty
			};
			sampleRecords.Add(check);
			// The second record repeats the first one field for field.
			PRW2 check2 = new PRW2 {
				Addr1 = string.Empty,
				Addr2 = string.Empty,
				City = string.Empty,
				ControlNumber = string.Empty,
				EmployeerAddr1 = string.Empty,
				EmployeerAddr2 = string.Empty,
				EmployeerCity = string.Empty,
				EmployeerID = string.Empty,
				EmployeerName = string.Empty,
				EmployeerState = string.Empty,
				EmployeerStateID1 = string.Empty,
				EmployeerStateID2 = string.Empty,
				EmployeerStateID3 = string.Empty,
				EmployeerZip = string.Empty,
				EmpNbr = string.Empty,
				FirstName = string.Empty,
				ForeignCountryCode = string.Empty,
				LastName = string.Empty,
				Local1Name = string.Empty,
				Local2Name = string.Empty,
				Local3Name = string.Empty,
				MI = string.Empty,
				ModifiedBy = string.Empty,
				OtherACode = string.Empty,
				OtherBCode = string.Empty,
				OtherCCode = string.Empty,
				OtherDCode = string.Empty,
				OtherECode = string.Empty,
				OtherFCode = string.Empty,
				SSN = string.Empty,
				State = string.Empty,
				State1Code = string.Empty,
				State2Code = string.Empty,
				State3Code = string.Empty,
				Zip = string.Empty
			};
			sampleRecords.Add(check2);
			// The third record puts long strings into the name, address and city fields, and fills
			// two state lines and two localities.
			PRW2 check3 = new PRW2();
			check3.EmpNbr = "001";
			check3.EmployeerID = "33-3333333";
			check3.Addr1 = "34589 South Belle Mead-Blawenburg Road";
			check3.Addr2 = "PO BOX 7774192";  //apt num
			check3.City = "Fetters Hot Springs-Agua C.";
			check3.ControlNumber = "001";
			check3.EmployeerAddr1 = "34513 Southwest Belle Mead-Blawenburg Road";
			check3.EmployeerAddr2 = "Suite 1175.4 Floor 122 Section 17";
			check3.EmployeerCity = "Fetters Hot Springs-Agua C.";
			check3.EmployeerName = "Shamway and Sons Food Proccessing Corporation";
			check3.EmployeerState = "WA";
			check3.EmployeerStateID1 = "44-4444444";
			check3.EmployeerStateID2 = "55-5555555";
			check3.EmployeerStateID3 = string.Empty;
			check3.EmployeerZip = "48918-1234";
			check3.FirstName = "Fredrick-Junior";
			check3.ForeignCountryCode = string.Empty;
			check3.LastName = "Flintstone the Third";
			check3.Local1Name = "Jackson";
			check3.Local2Name = "Grayling";
			check3.Local3Name = string.Empty;
			check3.MI = "J";
			check3.ModifiedBy = string.Empty;
			check3.OtherFCode = string.Empty;
			check3.SSN = "567-34-5674";
			check3.State = "WA";
			check3.State1Code = "MI";
			check3.State2Code = "WI";
			check3.State3Code = string.Empty;
			check3.Zip = "48198-1234";
			// Most amounts equal this value or this value less 1000, which is 9999000.55. Every
			// money box therefore holds an eight- or seven-digit whole part.
			check3.WagesTipsOther = 10000000.55m;
			check3.State1WagesTips = check3.WagesTipsOther;
			check3.State2WagesTips = check3.WagesTipsOther;
			check3.Local1WagesTips = check3.WagesTipsOther;
			check3.Local2WagesTips = check3.WagesTipsOther;
			check3.SocSecWages = check3.WagesTipsOther;
			check3.SocSecWithheld = check3.WagesTipsOther - 1000m;
			check3.AdvanceEICPayment = check3.WagesTipsOther - 1000m;
			check3.AllocatedTips = check3.WagesTipsOther;
			check3.FIT = check3.WagesTipsOther - 1000m;   //federal income tax withheld
			check3.Local1IncomeTax = check3.WagesTipsOther - 1000m;
			check3.MedicareWages = check3.WagesTipsOther - 1000m;
			check3.MedicareWithheld = check3.WagesTipsOther - 1000m;   //tax withheld for medicare
			check3.Local2IncomeTax = check3.WagesTipsOther - 1000m;
			check3.State1IncomeTax = check3.WagesTipsOther - 1000m;
			check3.State2IncomeTax = check3.WagesTipsOther - 1000m;
			check3.OtherAAmt = check3.WagesTipsOther;
			check3.OtherACode = "Auto";
			check3.OtherBAmt = check3.WagesTipsOther;
			check3.OtherBCode = "H1-C25";
			check3.OtherCAmt = check3.WagesTipsOther;
			check3.OtherCCode = "401K";
			check3.OtherDAmt = check3.WagesTipsOther;
			check3.OtherDCode = "125Pln";
			check3.DependentCareBene = check3.WagesTipsOther;
			check3.SocSecTips = check3.WagesTipsOther;
			check3.NonClassifiedPlans = check3.WagesTipsOther;
			// Box 12 slots A-D and Box 14 rows A-D are set. Slot E and row E are not assigned
			// here.
			check3.Box12AAmt = check3.WagesTipsOther;
			check3.Box12ACode = "DD";
			check3.Box12BAmt = check3.WagesTipsOther;
			check3.Box12BCode = "EE";
			check3.Box12CAmt = check3.WagesTipsOther;
			check3.Box12CCode = "G";
			check3.Box12DAmt = check3.WagesTipsOther;
			check3.Box12DCode = "H";
			// All three check boxes are set to true, so each prints an X on the first page.
			check3.ThirdParySickPay = true;
			check3.StatutoryEmp = true;
			check3.RetirementPlan = true;
			// Nonzero Ttoc values print as their plain invariant digits on the 2026 layouts.
			check3.Ttoc = 206;
			check3.Ttoc2 = 510;
			sampleRecords.Add(check3);

			// The fourth record repeats the third one's values, with a different name, employee
			// number, SSN, street line and Ttoc pair.
			PRW2 check4 = new PRW2();
			check4.FirstName = "Barney Senior";
			check4.LastName = "Rubble Master";
			check4.EmpNbr = "002";
			check4.ControlNumber = "002";
			check4.MI = "K";
			check4.Addr1 = "34587 South Belle Mead-Blawenburg Road";
			check4.SSN = "314-56-4578";
			check4.EmployeerID = "33-3333333";
			check4.Addr2 = "PO BOX 7774192";  //apt num
			check4.City = "Fetters Hot Springs-Agua C.";
			check4.EmployeerAddr1 = "34513 Southwest Belle Mead-Blawenburg Road";
			check4.EmployeerAddr2 = "Suite 1175.4 Floor 122 Section 17";
			check4.EmployeerCity = "Fetters Hot Springs-Agua C.";
			check4.EmployeerName = "Shamway and Sons Food Proccessing Corporation";
			check4.EmployeerState = "WA";
			check4.EmployeerStateID1 = "44-4444444";
			check4.EmployeerStateID2 = "55-5555555";
			check4.EmployeerStateID3 = string.Empty;
			check4.EmployeerZip = "48918-1234";
			check4.ForeignCountryCode = string.Empty;
			check4.Local1Name = "Jackson";
			check4.Local2Name = "Grayling";
			check4.Local3Name = string.Empty;
			check4.ModifiedBy = string.Empty;
			check4.OtherFCode = string.Empty;
			check4.State = "WA";
			check4.State1Code = "MI";
			check4.State2Code = "WI";
			check4.State3Code = string.Empty;
			check4.Zip = "48198-1234";
			check4.WagesTipsOther = 10000000.55m;
			check4.State1WagesTips = check4.WagesTipsOther;
			check4.State2WagesTips = check4.WagesTipsOther;
			check4.Local1WagesTips = check4.WagesTipsOther;
			check4.Local2WagesTips = check4.WagesTipsOther;
			check4.SocSecWages = check4.WagesTipsOther;
			check4.SocSecWithheld = check4.WagesTipsOther - 1000m;
			check4.AdvanceEICPayment = check4.WagesTipsOther - 1000m;
			check4.AllocatedTips = check4.WagesTipsOther;
			check4.FIT = check4.WagesTipsOther - 1000m;   //federal income tax withheld
			check4.Local1IncomeTax = check4.WagesTipsOther - 1000m;
			check4.MedicareWages = check4.WagesTipsOther - 1000m;
			check4.MedicareWithheld = check4.WagesTipsOther - 1000m;   //tax withheld for medicare
			check4.Local2IncomeTax = check4.WagesTipsOther - 1000m;
			check4.State1IncomeTax = check4.WagesTipsOther - 1000m;
			check4.State2IncomeTax = check4.WagesTipsOther - 1000m;
			check4.OtherAAmt = check4.WagesTipsOther;
			check4.OtherACode = "Auto";
			check4.OtherBAmt = check4.WagesTipsOther;
			check4.OtherBCode = "H1-C25";
			check4.OtherCAmt = check4.WagesTipsOther;
			check4.OtherCCode = "401K";
			check4.OtherDAmt = check4.WagesTipsOther;
			check4.OtherDCode = "125Pln";
			check4.DependentCareBene = check4.WagesTipsOther;
			check4.SocSecTips = check4.WagesTipsOther;
			check4.NonClassifiedPlans = check4.WagesTipsOther;
			check4.Box12AAmt = check4.WagesTipsOther;
			check4.Box12ACode = "DD";
			check4.Box12BAmt = check4.WagesTipsOther;
			check4.Box12BCode = "EE";
			check4.Box12CAmt = check4.WagesTipsOther;
			check4.Box12CCode = "G";
			check4.Box12DAmt = check4.WagesTipsOther;
			check4.Box12DCode = "H";
			check4.ThirdParySickPay = true;
			check4.StatutoryEmp = true;
			check4.RetirementPlan = true;
			check4.Ttoc = 809;
			check4.Ttoc2 = 110;
			sampleRecords.Add(check4);

			return sampleRecords;
		}
		/// <summary>
		/// Returns a sample transmittal record with long text, an eleven-digit wage total and each
		/// dependent amount set to the total or the total less 1000.
		/// </summary>
		private static W3Record GetIrsApprovedW3() {
			// Uses a wage total of 10000000000.55 together with long employer text and contact
			// details.
			W3Record w3 = new W3Record {
				EmployerAddr1 = "34513 Belle Illse Road",
				EmployerAddr2 = "Suite 1175 Floor 122",
				EmployerCity = "Fetters Springs",
				EmployerIdentificationNumber = "33-3333333",
				EmployersContactPerson = "Human Resources",
				EmployersEmailAddress = "HumanResourcesDude@companyName.example",
				EmployersFaxNumber = "435-555-0175",
				TitleOfContactPerson = "Head Man",
				EmployersName = "Shamway Corporation",
				EmployersStateId = "44-4444444",
				EmployerState = "WA",
				EmployersTelephoneNumber = "435-555-0174",
				EmployerZip = "48198-1234",
				WagesTipsOther = 10000000000.55m,

			};
			// The derived amounts follow the same pattern. For example, FederalIncomeTax is
			// 10000000000.55 - 1000 = 9999999000.55.
			w3.AllocatedTips = w3.WagesTipsOther;
			w3.DeferredCompensation = w3.WagesTipsOther;
			w3.DependentCareBenefits = w3.WagesTipsOther;
			w3.FederalIncomeTax = w3.WagesTipsOther - 1000m;
			w3.ForThirdPartySickPay = w3.WagesTipsOther;
			w3.IncomeTaxWithheldByThirdPartySickPay = w3.WagesTipsOther - 1000m;
			w3.LocalIncomeTax = w3.WagesTipsOther - 1000m;
			w3.LocalWagesTips = w3.WagesTipsOther;
			w3.MedicareTax = w3.WagesTipsOther - 1000m;
			w3.MedicareWages = w3.WagesTipsOther;
			w3.NonQualifiedPlans = w3.WagesTipsOther;
			// The count is nonzero, so it prints instead of staying blank.
			w3.NumberOfW2 = 10000000;
			w3.OtherEinUsed = "55-5555555";
			w3.SocialSecurityTax = w3.WagesTipsOther - 1000m;
			w3.SocialSecurityTips = w3.WagesTipsOther;
			w3.SocialSecurityWages = w3.WagesTipsOther;
			w3.StateCode = "55-5555555";
			w3.StateIncomeTax = w3.WagesTipsOther - 1000m;
			w3.StateWagesTips = w3.WagesTipsOther;
			w3.ThirdPartySick = true;
			// NONPROFIT marks the box at x 362, y 67.5. Because it is not NONE, it also lets the
			// signature date print.
			w3.KindOfEmployer = KindOfEmployerEnum.NONPROFIT;
			// With this payer kind the X lands at x 117, y 68.5.
			w3.KindOfPayer = EmploymentCodeEnum.T;

			return w3;

		}

	}

}
