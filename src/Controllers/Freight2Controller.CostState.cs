/*
 * Builds the cost-statement partial view for one LR number. Sales rows carrying that LR number
 * become the view model, and the first of them (lowest REF_NO) supplies the vendor, vehicle and
 * ship-to details put in ViewBag. Charges, notes and status come from the first TRANSINVOICE row
 * with the same LR number. Three dropdown lists are also built for penalty, empty-loss and
 * detention reasons, each starting with the reason already saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Entity;
using System.Linq;
using FreightApp.Models;
using System.Web;
using System.Web.Mvc;
using System.Net.Mail;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.Razor.Parser.SyntaxTree;
namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
        public PartialViewResult get_coststate(string billdt = null, string lrno = null)
        {
            // Sorting by REF_NO fixes which row FirstOrDefault picks for the header fields. If no
            // rows match, those fields become null and both box totals become 0.
            List<FreightApp.Models.SALES> ListSALES = db.SALES.Where(c => c.LR_NO == lrno).OrderBy(c => c.REF_NO).ToList();
            List<long> tinvids = ListSALES.Select(c => c.ID).ToList();


            ViewBag.lrno = lrno;
            // totalboxes and boxqty hold the same sum. For example, rows with 10 and 15 boxes give
            // 25 for each.
            ViewBag.totalboxes = ListSALES.Select(c => c.BOX_QTY).Sum();
            ViewBag.vencode = ListSALES.FirstOrDefault()?.VENDOR;
            ViewBag.venname = ListSALES.FirstOrDefault()?.TRANS_NAME;
            ViewBag.VehicleNo = ListSALES.FirstOrDefault()?.VEH_NO;
            ViewBag.boxqty = ListSALES.Select(c => c.BOX_QTY).Sum();
            ViewBag.Customer = ListSALES.FirstOrDefault()?.NAME_SHIP_PARTY;
            ViewBag.location = ListSALES.FirstOrDefault()?.LCN_SHIP_PARTY;
            ViewBag.veh = ListSALES.FirstOrDefault()?.MNS_TRANSTY;
            ViewBag.lr = ListSALES.FirstOrDefault()?.LR_NO;
            // Only the first invoice row with this LR number is read; with none yet, its fields show empty.
            var eTRANSINVOICE = db.TRANSINVOICE.Where(c => c.LR_NO == lrno).FirstOrDefault() ?? new TRANSINVOICE();

            ViewBag.penalty = eTRANSINVOICE.PENALTY;
            ViewBag.detn = eTRANSINVOICE.DETENTION;
            ViewBag.otherchg = eTRANSINVOICE.OTHCHRGS;
            ViewBag.freight = eTRANSINVOICE.FREIGHT;
            ViewBag.totalfreight = eTRANSINVOICE.FREIGHT_T;
            ViewBag.status = eTRANSINVOICE.STATUS;
            ViewBag.pnote = eTRANSINVOICE.PENALTY_NOTE;
            ViewBag.dnote = eTRANSINVOICE.DETN_NOTE;
            ViewBag.part = eTRANSINVOICE.FPECODE;
            ViewBag.load = eTRANSINVOICE.LOADABILITY;
            ViewBag.bilno = eTRANSINVOICE.BILL_NO;
            ViewBag.empls = Math.Round(Convert.ToDouble(eTRANSINVOICE.EMP_LS), 0);

            List<SelectListItem> Pnote = new List<SelectListItem>();
            // The first entry is the note already saved on the invoice, so the dropdown opens on
            // the current value. If that note matches one of the fixed texts, it appears twice.
            // For a blank invoice, the first entry has null text and value.
            Pnote.Add(new SelectListItem { Text = eTRANSINVOICE.PENALTY_NOTE, Value = eTRANSINVOICE.PENALTY_NOTE });
            Pnote.Add(new SelectListItem { Text = "No Penalty", Value = "No Penalty" });
            Pnote.Add(new SelectListItem { Text = "Late delivery", Value = "Late delivery" });
            Pnote.Add(new SelectListItem { Text = "Transhipment", Value = "Transhipment" });
            Pnote.Add(new SelectListItem { Text = "Change of vehicle without permission", Value = "Change of vehicle without permission" });
            Pnote.Add(new SelectListItem { Text = "Noncompliance to vehicle checklist", Value = "Noncompliance to vehicle checklist" });
            Pnote.Add(new SelectListItem { Text = "Detected for alcohol", Value = "Detected for alcohol" });
            Pnote.Add(new SelectListItem { Text = "Loss of documents", Value = "Loss of documents" });
            Pnote.Add(new SelectListItem { Text = "Misbehavior at customer premises", Value = "Misbehavior at customer premises" });
            ViewBag.penaltynote = Pnote;

            List<SelectListItem> EmplsRsn = new List<SelectListItem>();
            // As with the penalty list, the saved empty-loss reason goes first so the current
            // choice stays selected in the view.
            EmplsRsn.Add(new SelectListItem { Text = eTRANSINVOICE.EMP_LS_RSN, Value = eTRANSINVOICE.EMP_LS_RSN });
            EmplsRsn.Add(new SelectListItem { Text = "No EmptyLoss", Value = "No EmptyLoss" });
            EmplsRsn.Add(new SelectListItem { Text = "No production", Value = "No production" });
            EmplsRsn.Add(new SelectListItem { Text = "Steal Tampered or Broken", Value = "Steal Tampered or Broken" });
            // This is the only entry whose shown text differs from its stored value. The value
            // written back is "Short PO/order quantity", not "Short Order Qty".
            EmplsRsn.Add(new SelectListItem { Text = "Short Order Qty", Value = "Short PO/order quantity" });
            EmplsRsn.Add(new SelectListItem { Text = "Small size vehicle", Value = "Small size vehicle" });
            EmplsRsn.Add(new SelectListItem { Text = "Heavy material", Value = "Heavy material" });

            ViewBag.emplsrsn = EmplsRsn;

            List<SelectListItem> Dnote = new List<SelectListItem>();
            // The saved detention note goes first here too, with the fixed reasons following it.
            Dnote.Add(new SelectListItem { Text = eTRANSINVOICE.DETN_NOTE, Value = eTRANSINVOICE.DETN_NOTE });
            Dnote.Add(new SelectListItem { Text = "No Detention", Value = "No Detention" });
            Dnote.Add(new SelectListItem { Text = "No space", Value = "No space" });
            Dnote.Add(new SelectListItem { Text = "No call up", Value = "No call up" });
            Dnote.Add(new SelectListItem { Text = "Audit", Value = "Audit" });
            Dnote.Add(new SelectListItem { Text = "Wrong order", Value = "Wrong order" });
            Dnote.Add(new SelectListItem { Text = "Wrong loading", Value = "Wrong loading" });

            ViewBag.dnote1 = Dnote;


            // The view receives the sorted sales rows as its model. Every other value it shows
            // comes from the ViewBag keys set above.
            return PartialView("_get_coststate", ListSALES);
        }
        }
        }
