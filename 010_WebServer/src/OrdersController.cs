/*
 * Drives the web pages for building a sales order kept in the user's session and for browsing
 * saved orders of the configured invoice code. BeforeAction rejects requests that fail loggedIn
 * and, when the session has no order, creates one through prepareNewOrder, so every action can
 * rely on app.Session.CurrentOrder being set. Editing actions change the session order's header or
 * its "Lines" list, addressed by zero-based index, then redirect to a page drawn by renderSale or
 * renderSaleLine. CurrentOrderCommitAction asks for confirmation, runs saveCurrentOrder inside a
 * database transaction, and on success swaps in a fresh order via prepareNewOrder.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using EvriRio;
using Em;
using Em.Artabl;
using Em.Artabl.Records;

namespace WebServer
{
	/// <summary>
	/// Each URL built with Html.CreateUrl("orders", name) uses a camel-case name that matches an
	/// Action method here, such as "editOrderLine" for EditOrderLineAction.
	/// </summary>
	class OrdersController: ControllerBase
	{
		/// <summary>
		/// The login check comes first, so a rejected request returns false before any session
		/// order is created.
		/// </summary>
		public override bool BeforeAction(string actionName)
		{
			if (!loggedIn(app.Request.OriginalQuery)) return false;

			// Prepare a new order if none exists or has just been committed
			if (app.Session.CurrentOrder == null) prepareNewOrder();
			
			return true;
		}		
		
		/// <summary>
		/// Landing page with two buttons: one edits the session order and one lists saved orders.
		/// </summary>
		public void IndexAction()
		{
			var content = Html.JQueryButtons(new Dictionary<string, string>
				{
				{ Html.CreateUrl("orders", "editCurrent"), "Τρέχουσα" }, 
				{ Html.CreateUrl("orders", "previous"), "Προηγούμενες"}
				});
	
			RenderSinglePage("Παραγγελίες", content);
		}


		public void PreviousAction()
		{
			// Only sales whose INVCODE equals the configured order code are listed; the code goes
			// through the driver's FormatString before being joined into the filter text.
			var whereClause = "INVCODE = " + WebServerApp.EmDatabase.Driver.FormatString(app.Settings.OrderInvCode);
			// Newest first, by invoice date descending.
			var sales = WebServerApp.EmDatabase.Sales.LoadMany(whereClause, "INVDTE Desc");
			
			var links = new Dictionary<string,string>();
			string caption;
			foreach (SaleRec saleRec in sales)
			{
				// The link carries the three-part key (code, seira, number) that ViewAction and
				// loadSale expect.
				var link = Html.CreateUrl("orders", "view", new Hashtable {
				  { "invcode",saleRec.InvCode },
				  { "seira",  saleRec.InvSeira },
				  { "invno",  saleRec.InvNo }
				});
				caption = renderSaleCaption(saleRec);
				links.Add(link,caption);
			}

			var content = Html.JQueryMenu(links);
			RenderSinglePage("Προηγούμενες Παραγγελίες", content);
		}


		/// <summary>
		/// Read-only view of a saved sale found by the same three-part key as the PreviousAction
		/// links; showEditControls is false, so no edit buttons appear.
		/// </summary>
		public void ViewAction(string invcode, int seira, int invno)
		{
			var saleRec = loadSale(invcode, seira, invno);

			if (saleRec == null) throw new Exception("Record not found!");

			var caption = renderSaleCaption(saleRec);
			var content = renderSale(saleRec, false);
			RenderSinglePage(caption, content);
		}


		/// <summary>
		/// Shows the session order with edit controls, and it is the page most other actions
		/// redirect back to.
		/// </summary>
		public void EditCurrentAction()
		{
			var caption = "Τρέχουσα παραγγελία";
			var content = renderSale(app.Session.CurrentOrder, true);
			RenderSinglePage(caption, content);			
		}


		/// <summary>
		/// Reached with a customer code, as from the persons search that renderSale links to with
		/// orderCommand=select. The customer's terms, pricing, discount and routing fields are
		/// copied into the order header.
		/// </summary>
		public void CustomerSelectedAction(string id)
		{
			var customerRec = WebServerApp.EmDatabase.Customers.LoadRec(id);

			if (customerRec == null) 
				throw new Exception("Customer \"" + id + "\" not found!");
			
			// Also records the customer as a recent person.
			app.Session.SetRecentPerson(true,customerRec.CustNo,customerRec.Company);
			app.Session.CurrentOrder.CustNo = customerRec.CustNo;
			app.Session.CurrentOrder.Company = customerRec.Company;
			app.Session.CurrentOrder.PrevBalance = customerRec.Ypoloipo;
			app.Session.CurrentOrder.PayTerms = customerRec.PaymentTerms;
			app.Session.CurrentOrder.PriceCode = customerRec.PriceCode;
			app.Session.CurrentOrder.DiscPerCent = customerRec.Discount;
			app.Session.CurrentOrder.Territory = customerRec.Territory;
			app.Session.CurrentOrder.SalesMan = customerRec.SalesMan;
			app.Session.CurrentOrder.Dromologio = customerRec.Dromologio;
			app.Session.CurrentOrder.Praktoreio = customerRec.Praktoreio;

			app.Session.CurrentOrder.Fob = customerRec.CustNo;
			
			// Kept in the session so ItemSelectedAction can pass the customer record to
			// ItemRecToInvoiceLineRec. renderSale offers "new line" only once CustNo is filled,
			// which normally puts this step first.
			app.Session.CurrentOrderCustomer = customerRec;
			
			app.Response.Redirect(Html.CreateUrl("orders", "editCurrent"));
		}



		/// <summary>
		/// lineNo is zero-based while the caption counts from one, so lineNo 0 gives "Γραμμή 1".
		/// </summary>
		public void EditOrderLineAction(int lineNo)
		{
			var lines = app.Session.CurrentOrder.RelatedModelList("Lines");
			
			if (lines == null) throw new Exception("Current Order has no lines");
			if (lineNo < 0 || lineNo >= lines.Count) throw new Exception("This lineNo does not exist");
			
			var line = lines[lineNo];
			
			var caption = "Γραμμή " + (lineNo+1);
			var content = renderSaleLine(app.Session.CurrentOrder, line, lineNo, true);
			RenderSinglePage(caption,content);
		}


		/// <summary>
		/// lineNo -1 adds a new line; renderSale's "new line" button passes -1, and
		/// renderSaleLine's search button passes the existing index so the line is replaced.
		/// </summary>
		public void ItemSelectedAction(string item, int lineNo)
		{
			var itemRecord = WebServerApp.EmDatabase.Items.LoadRec(item);
			
			if (itemRecord == null) throw new Exception("Item \"" + item + "\" not found");
			
			app.Session.SetRecentItem(itemRecord.Item, itemRecord.Descrip);
			
			var lines = app.Session.CurrentOrder.RelatedModelList("Lines");
			IModel line;
			
			// For a new line, the index becomes the last position; with three lines already
			// present, the new one gets index 3.
			if (lineNo == -1) //if new line
			{
				// Create a new line
				line = (IModel)WebServerApp.EmDatabase.SaleLines.Create();
				lines.Add(line);
			
				//Get its line number;
				lineNo = lines.Count - 1;
			}
			else //if existing line
			{
				if (lineNo < 0 || lineNo >= lines.Count) throw new Exception("Line number " + lineNo + " does not exist");
				line = lines[lineNo];
			}
			
			// Fills the line's fields from the item, the order header, the session's sale type
			// record and the session customer.
			EmLogic.ItemRecToInvoiceLineRec(
				true,
				app.Session.CurrentOrder,
				line,
				app.Session.CurrentOrderInvCodeRec,
				app.Session.CurrentOrderCustomer,
				itemRecord,
				string.Empty,
				string.Empty,
				string.Empty
			);
			
			// Returns to the line page for the same index, new or existing.
			app.Response.Redirect(Html.CreateUrl("orders","editOrderLine", new Hashtable { {"lineNo", lineNo } }));
		}



		/// <summary>
		/// delta comes from the plus and minus buttons in renderSaleLine as 1 or -1. Example: QTY
		/// 2.5 with delta -1 becomes 1.5. No lower bound is applied, so 0 with -1 becomes -1.
		/// </summary>
		public void IncreaseOrderLineQtyAction(int lineNo, int delta)
		{
			var lines = app.Session.CurrentOrder.RelatedModelList("Lines");
			
			if (lines == null) throw new Exception("Current Order has no lines");
			if (lineNo < 0 || lineNo >= lines.Count) throw new Exception("This lineNo does not exist");
			
			var line = lines[lineNo];
			//Cv.ToInt would round down.So lets convert to decimal to preserve accuracy
			var qty = Cv.ToDecimal(line["QTY"]);
			qty += delta;
			// The line is recalculated with the order's discount after the quantity changes, so
			// price totals follow it.
			line["QTY"] = Cv.ToString(qty);
			((SaleLineRec)line).Recalculate(app.Session.CurrentOrder.DiscPerCent);
			
			app.Response.Redirect(Html.CreateUrl("orders","editOrderLine", new Hashtable { {"lineNo", lineNo } }));
		}



		/// <summary>
		/// Shows the quantity form filled with the line's current QTY and its index in a hidden
		/// field.
		/// </summary>
		public void EditOrderLineQtyAction(int lineNo)
		{
			var lines = app.Session.CurrentOrder.RelatedModelList("Lines");
			
			if (lines == null) throw new Exception("Current Order has no lines");
			if (lineNo < 0 || lineNo >= lines.Count) throw new Exception("This lineNo does not exist");
			
			var line = lines[lineNo];
			
			var form = getLineQtyForm(lineNo);
			form.ScatterValues(new Hashtable{ 
				{ "qty",line["QTY"] }, 
				{ "lineNo",lineNo }
			});
			
			var caption = "Ποσότητα γραμμής " + (lineNo + 1).ToString();
			var content = form.Render(true);
			RenderSinglePage(caption,content);
		}



		/// <summary>
		/// The index comes from the posted hidden field; when it is missing, the default -1 fails
		/// the range check.
		/// </summary>
		public void SaveOrderLineQtyAction()
		{
			var lines = app.Session.CurrentOrder.RelatedModelList("Lines");
			
			if (lines == null) throw new Exception("Current Order has no lines");
			var lineNo = app.Request.GetIntVariable("lineNo",-1);
			if (lineNo < 0 || lineNo >= lines.Count) throw new Exception("This lineNo does not exist");
			
			var line = lines[lineNo];

			// The same form definition is used to gather the post, so the field names match the
			// rendered form.
			var form = getLineQtyForm(lineNo);
			var hashtable = form.GatherValues(app.Request);
			line["QTY"] = Cv.ToDecimal(hashtable["qty"]);
			((SaleLineRec)line).Recalculate(app.Session.CurrentOrder.DiscPerCent);
			
			app.Response.Redirect(Html.CreateUrl("orders","editOrderLine", new Hashtable { {"lineNo", lineNo } }));
		}


		
		/// <summary>
		/// Two-step delete: without confirmed=1 only a confirmation page is shown, and its link
		/// repeats this action with confirmed=1.
		/// </summary>
		public void DeleteOrderLineAction(int lineNo)
		{
			var confirmed = app.Request.GetIntVariable("confirmed",0);

			if (confirmed == 0)
			{
				RenderConfirmation("Επιβεβαίωση διαγραφή της γραμμής " + (lineNo+1) + ";",Html.CreateUrl("orders","deleteOrderLine", new Hashtable { {"lineNo", lineNo }, { "confirmed",1 } }) );
				return;
			}
		
			var lines = app.Session.CurrentOrder.RelatedModelList("Lines");
			
			if (lines == null) throw new Exception("Current Order has no lines");
			if (lineNo < 0 || lineNo >= lines.Count) throw new Exception("This lineNo does not exist");
			// Removing a line shifts later indexes down by one, so the redirect goes to the order
			// page rather than to a line page.
			lines.RemoveAt(lineNo);
			app.Response.Redirect(Html.CreateUrl("orders", "editCurrent"));
		}


		
		/// <summary>
		/// The comments text lives in the order's COMMENTS field until saveCurrentOrder stores it.
		/// </summary>
		public void EditOrderCommentsAction()
		{
			var form = getCommentsForm();
			var hashtable = new Hashtable { { "comments",app.Session.CurrentOrder["COMMENTS"] } };
			form.ScatterValues(hashtable);
			RenderSinglePage("Σχόλια",form.Render(true));
		}



		/// <summary>
		/// Overwrites COMMENTS with the posted text, which may be empty.
		/// </summary>
		public void SaveOrderCommentsAction()
		{
			var form = getCommentsForm();
			var hashtable = form.GatherValues(app.Request);
			app.Session.CurrentOrder["COMMENTS"] = Cv.ToString(hashtable["comments"]);
			
			app.Response.Redirect(Html.CreateUrl("orders", "editCurrent"));
		}
		


		/// <summary>
		/// Same confirm-then-act pattern as DeleteOrderLineAction; renderSale shows this button
		/// only when a customer is set and at least one line exists.
		/// </summary>
		public void CurrentOrderCommitAction()
		{
			var confirmed = app.Request.GetIntVariable("confirmed",0);

			if (confirmed == 0)
			{
				RenderConfirmation("Επιβεβαίωση καταχώρησης της παραγγελίας;",Html.CreateUrl("orders","currentOrderCommit", new Hashtable { { "confirmed",1 } }) );
				return;
			}
			
			try
			{
				WebServerApp.EmDatabase.Driver.BeginTransaction();
				saveCurrentOrder();
				WebServerApp.EmDatabase.Driver.CommitTransaction();
			}
			catch (Exception exc)
			{
				// On any failure the transaction is rolled back and an error page shows the
				// message. The session order stays in place, so the user can try again.
				WebServerApp.EmDatabase.Driver.RollbackTransaction();
				RenderSinglePage("Σφάλμα","<p>Σφάλμα κατά την καταχώρηση της παραγγελίας</p>" + exc.Message);
				return;
			}
			
			// A new order replaces the committed one only after the commit succeeds.
			prepareNewOrder();
			
			app.Response.Redirect(Html.CreateUrl("orders", "editCurrent"));
		}
		
		
		
		
		
//------------------------------------------------------------------------
// Protected Members/////////////////////////////////////////////////////
		protected SaleRec loadSale(string invcode,int seira, int invno)
		{
			// Returns null when no sale has that key; otherwise it loads the lines so renderSale
			// can read the "Lines" list.
			var saleRec = WebServerApp.EmDatabase.Sales.LoadRec(invcode, seira, invno);
			
			if (saleRec == null) return null;
			
			saleRec.LoadLines();
			return saleRec;
		}

		// Sale	Rec rendering
		protected string renderSaleCaption(SaleRec saleRec)
		{
			// The caption is plain text; the menu and the page encode it where they show it.
			return EvriRio.Cv.ToString(saleRec.InvDate) + " " + saleRec.Company + " (" + saleRec.InvCode + " " + EmLogic.GetSeiraStr(saleRec.InvSeira) + " " + saleRec.InvNo + ")";
		}
		
		/// <summary>
		/// Draws a header table and a lines table. With showEditControls, the customer cell gets a
		/// search button, each line gets a numbered gear button that opens it by index, and action
		/// buttons are added below the tables.
		/// </summary>
		protected string renderSale(SaleRec saleRec,bool showEditControls)
		{
			var masterTable = new HtmlTable();	
			var detailTable = new HtmlTable();
			
			//construct the master table
			masterTable.NewRow();
			masterTable.Add("Εγγραφή",true);
			// Record values are HTML-encoded, while labels are fixed text.
			masterTable.Add(Html.Encode(saleRec.InvCode + " " + EmLogic.GetSeiraStr(saleRec.InvSeira) + " " + saleRec.InvNo),true);
			
			masterTable.NewRow();
			masterTable.Add("Ημερομηνία");
			masterTable.Add(EvriRio.Cv.ToString(saleRec.InvDate));

			masterTable.NewRow();
			masterTable.Add("Πελάτης");
			var cell = Html.Encode(saleRec.CustNo);
			
			if (showEditControls)
			{
				var searchUrl = Html.CreateUrl("persons", "index", new Hashtable { { "type","c" }, { "orderCommand","select" } });
				cell +=  " " + Html.JQueryMiniInlineButton(searchUrl, "Αναζήτηση", "search");
			}
			masterTable.Add(cell);

			masterTable.NewRow();
			masterTable.Add("Επωνυμία");
			masterTable.Add(Html.Encode(saleRec.Company));
			
			//construct the detail table
			detailTable.NewRow();
			if (showEditControls) detailTable.Add("#",true);
			detailTable.Add("Κωδ",true);
			detailTable.Add("Περιγραφή",true);
			detailTable.Add("Ποσότητα",'r',true);
			detailTable.Add("Τιμή",'r',true);
			detailTable.Add("Εκπτ%",'r',true);
			detailTable.Add("Συν. Αξίας",'r',true);
			
			var saleLines = saleRec.RelatedModelList("Lines");
			for (var i = 0; i < saleLines.Count; i++)
			{
				var saleLineRec = saleLines[i];
				
				detailTable.NewRow();
				if (showEditControls)
				{
					var lineUrl = Html.CreateUrl("orders", "editOrderLine", new Hashtable { { "lineNo", i } });
					var button = Html.JQueryMiniInlineButton(lineUrl, (i+1).ToString(), "gear");
					detailTable.Add(button);
				}
				detailTable.Add(Html.Encode(EvriRio.Cv.ToString(saleLineRec["ITEM"])));
				detailTable.Add(Html.Encode(EvriRio.Cv.ToString(saleLineRec["DESCRIP"])), 50); //50 -> Maximum item length
				// Quantity is shown with three decimals; price, discount and line value use two.
				detailTable.Add(EvriRio.Cv.ToString(EvriRio.Cv.ToDecimal(saleLineRec["QTY"]),3),'r');

				detailTable.Add(Cv.ToString(Cv.ToDecimal(saleLineRec["PRICE"]),2),'r');
				detailTable.Add(Cv.ToString(Cv.ToDecimal(saleLineRec["DISC"]),2),'r');
				detailTable.Add(Cv.ToString(Cv.ToDecimal(saleLineRec["EXTPRICE"]),2),'r');
			}
			
			var output = string.Empty;
			output += "<p>" + masterTable.Render("stripes") + "</p>";
			output += "<p>" + detailTable.Render("stripes") + "</p>";
			
			if (showEditControls)
			{
				var links = new Dictionary<string,string>();

				// An empty CustNo means no customer has been chosen yet, so adding lines is not
				// offered.
				if (saleRec.CustNo.Length > 0)
				{
					links.Add(Html.CreateUrl("items", "index", new Hashtable { { "orderCommand","select" },{ "orderLineNo",-1 } }), "Νέα γραμμή");
				}
				
				links.Add(Html.CreateUrl("orders","editOrderComments"),"Σχόλια");

				// Commit is offered only with a customer and at least one line.
				if (saleRec.CustNo.Length > 0 && saleRec.RelatedModelList("Lines").Count > 0)
				{
					links.Add(Html.CreateUrl("orders", "currentOrderCommit"), "Καταχώρηση");
				}
				
				output += Html.JQueryHorizontalButtons(links);
			}
			
			return output;
		}
		
		/// <summary>
		/// Detail page for one session line. Price and line value use the company's
		/// PriceDecimalDigits, unlike the fixed two digits in renderSale.
		/// </summary>
		protected string renderSaleLine(SaleRec saleRec, IModel line, int lineNo, bool showEditControls)
		{
			var output = string.Empty;
			
			var itemCode = Cv.ToString(line["ITEM"]);
			var itemDescrip = Cv.ToString(line["DESCRIP"]);
			
			var saleLineTable = new HtmlTable();

			saleLineTable.NewRow();
			saleLineTable.Add("Είδος");
			string cell = Html.Encode(itemCode);
			if (showEditControls)
			{
				var buttonUrl = Html.CreateUrl("items", "index", new Hashtable { { "orderCommand","select" },{ "orderLineNo",lineNo } });
				cell += " " + Html.JQueryMiniInlineButton(buttonUrl, "Αναζήτηση", "search");
			}
			saleLineTable.Add(cell);
			
			saleLineTable.NewRow();
			saleLineTable.Add("Περιγραφή");
			saleLineTable.Add(Html.Encode(itemDescrip));

			saleLineTable.NewRow();
			saleLineTable.Add("Ποσότητα");
			cell = Html.Encode(Cv.ToString(line["QTY"]));
			if (showEditControls)
			{
				// The plus and minus buttons send delta 1 and -1 to IncreaseOrderLineQtyAction for
				// this index.
				var linkUrl = Html.CreateUrl("orders", "increaseOrderLineQty", new Hashtable { { "lineNo",lineNo }, { "delta",1 } });
				var button = Html.JQueryMiniInlineButton(linkUrl, string.Empty, "plus");
				cell += " " + button;

				linkUrl = Html.CreateUrl("orders", "increaseOrderLineQty", new Hashtable { { "lineNo",lineNo }, { "delta",-1 } });
				button = Html.JQueryMiniInlineButton(linkUrl, string.Empty, "minus");
				cell += " " + button;

				button = Html.JQueryMiniInlineButton( Html.CreateUrl("orders", "editOrderLineQty", new Hashtable { { "lineNo",lineNo } }) , "Αλλαγή", "gear");
				cell += " " + button;
			}
			saleLineTable.Add(cell);
			
			saleLineTable.NewRow();
			saleLineTable.Add("Τιμή");
			saleLineTable.Add(Cv.ToString(Cv.ToDecimal(line["PRICE"]),WebServerApp.EmDatabase.CompanySettings.PriceDecimalDigits));
			

			saleLineTable.NewRow();
			saleLineTable.Add("Εκπτωση %");
			saleLineTable.Add(Cv.ToString(Cv.ToDecimal(line["DISC"]),2));
			
			saleLineTable.NewRow();
			saleLineTable.Add("Συν. Αξίας");
			saleLineTable.Add(Cv.ToString(Cv.ToDecimal(line["EXTPRICE"]),WebServerApp.EmDatabase.CompanySettings.PriceDecimalDigits));

			output = string.Empty;
			output += "<p>" + saleLineTable.Render("stripes") + "</p>";

			if (showEditControls)
			{
				var links = new Dictionary<string,string>();
				links.Add(Html.CreateUrl("orders","editCurrent"), "Επιστροφή σε παραγγελία");
				links.Add(Html.CreateUrl("orders", "deleteOrderLine", new Hashtable { { "lineNo",lineNo } }),"Διαγραφή γραμμής");
				
				output += Html.JQueryHorizontalButtons(links);
			}
			
			return output;
		}


		/// <summary>
		/// Built both to render and to gather in SaveOrderCommentsAction, so both sides use the
		/// "comments" field name.
		/// </summary>
		private HtmlForm getCommentsForm()
		{
			var form = new HtmlForm { Method="POST", Action=Html.CreateUrl("orders", "saveOrderComments") };
			form.TextArea("Σχόλια", "comments", 5);
			form.Submit("Αποθήκευση");
			return form;
		}
		
		/// <summary>
		/// The hidden lineNo field carries the line index to SaveOrderLineQtyAction.
		/// </summary>
		private HtmlForm getLineQtyForm(int lineNo)
		{
			var form = new HtmlForm { Method="POST", Action=Html.CreateUrl("orders", "saveOrderLineQty") };
			form.Hidden("lineNo", lineNo.ToString());
			form.Get("Ποσότητα", "qty", 10, true, 3);
			form.Submit("Αποθήκευση");
			return form;
		}


		/// <summary>
		/// Runs inside the transaction opened by CurrentOrderCommitAction.
		/// </summary>
		private void saveCurrentOrder()
		{
			// The number given in prepareNewOrder may have been taken since then, so it is stepped
			// up until free. Example: prepared 105, with 105 and 106 present, ends at 107.
			while(EmLogic.InvoiceExists(WebServerApp.EmDatabase, Pin.SaleTypes, app.Session.CurrentOrderInvCodeRec, app.Session.CurrentOrder.InvSeira, app.Session.CurrentOrder.InvNo))
			{
				app.Session.CurrentOrder.InvNo++;
			}
			
			// Records the chosen number as the last one used for this sale type and seira.
			EmLogic.SetLastInvoiceNum(WebServerApp.EmDatabase,Pin.SaleTypes,app.Session.CurrentOrderInvCodeRec,app.Session.CurrentOrder.InvSeira,app.Session.CurrentOrder.InvNo);
			
			// The header is inserted before its lines, and the comment and posting follow, all in
			// one transaction opened by CurrentOrderCommitAction. The lines and totals are
			// recalculated first, as Em's SaleForm does.
			app.Session.CurrentOrder.Recalculate();
			app.Session.CurrentOrder.Insert();
			app.Session.CurrentOrder.InsertLines();
			
			// A comment is stored only when the text is non-empty.
			var comment = Cv.ToString(app.Session.CurrentOrder["COMMENTS"]);
			if (comment.Length > 0)
			{
				app.Session.CurrentOrder.SaveComment(comment);
			}

			app.Session.CurrentOrder.Post(true);
		}

		
		
		/// <summary>
		/// Builds a blank order in the session from the configured sale type. If that type is
		/// missing from artabl, this throws, and BeforeAction then fails on every request.
		/// </summary>
		private void prepareNewOrder()
		{
			app.Session.CurrentOrderInvCodeRec = (SalesTypeArtablRec)WebServerApp.EmDatabase.Artabl.SaleTypes.LoadRec(app.Settings.OrderInvCode);
			
			if (app.Session.CurrentOrderInvCodeRec == null) 
				throw new Exception("Sale Type \"" + app.Settings.OrderInvCode + "\" not found in artabl");
			
			app.Session.CurrentOrder = (SaleRec)WebServerApp.EmDatabase.Sales.Create();
			app.Session.CurrentOrder.ClearLines();
			
			app.Session.CurrentOrder.InvDate = DateTime.Today;
			// The invoice code is taken from the loaded sale type record.
			app.Session.CurrentOrder.InvCode = app.Session.CurrentOrderInvCodeRec.PaCode;
			app.Session.CurrentOrder.InvSeira = app.Settings.OrderInvSeira;
//			Get next available invoice number;
			app.Session.CurrentOrder.InvNo =
				EmLogic.GetNextInvoiceNum(WebServerApp.EmDatabase,Pin.SaleTypes,app.Session.CurrentOrderInvCodeRec,app.Session.CurrentOrder.InvSeira);


			// COMMENTS starts as an empty string, so the comments form and saveCurrentOrder's
			// length check read a string.
			app.Session.CurrentOrder["COMMENTS"] = string.Empty;
		}
	}
}
