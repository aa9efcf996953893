/*
 * Lets an operator review and correct a recognised car number, split into a main part and a
 * region, and then confirm, delete, register or edit it. SetDsc takes a reference-counted
 * CarDescription and pushes its printable name through the CarNo setter, which fills both boxes
 * and runs CheckCarNo once. CheckCarNo sorts the number into one of four cases: registered owner,
 * correct but unregistered, incorrect, or the "неопознан" marker. For each case it sets the info
 * label, the similar-numbers button, the caption and visibility of the delete/register/edit
 * button, and whether OK is enabled, according to user rights. Saving sends the correction either
 * to the realtime dispatcher (carId 0) or to the alert dispatcher, then raises EditFinished.
 */
using Alrelin.Auto.Controls;
using Alrelin.AppFramework;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL;
using Alrelin.BL.BaseControls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using System;
using Alrelin.BL.WinApi;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls.CarNoCorrection {
	public partial class CarCorrectionPanel : UserControl {
		public delegate void EditFinishedHandler ();
		public delegate void ModalDialogShowHandler (bool show);

		/// <summary>
		/// The owner view starts hidden inside panelControl and appears only through LoadOwner. One
		/// list form is reused for the panel's lifetime, and a number picked in it comes back
		/// through the CarNo setter.
		/// </summary>
		public CarCorrectionPanel () {
			InitializeComponent ();
			_controlCarRegisted = new CarNoRegControl ();
			_controlCarRegisted.Dock = DockStyle.Fill;
			_controlCarRegisted.Visible = false;
			this.panelControl.Controls.Add (_controlCarRegisted);

			_formCarNoList = new FormCarNoList ();
			_formCarNoList.CarNoChanged += new FormCarNoList.CarNoChangedHandler (_formCarNoList_CarNoChanged);
		}
		/// <summary>
		/// OK button colours: enabled, disabled, and accept mode, which wins over both.
		/// </summary>
		private readonly System.Drawing.Color _backColorButtonOKEn = System.Drawing.Color.DarkSeaGreen;
		private readonly System.Drawing.Color _backColorButtonOKDis = System.Drawing.SystemColors.Control;
		private readonly System.Drawing.Color _backColorButtonOKAlrt = System.Drawing.Color.LightBlue;

		private bool _acceptMode;

		/// <summary>
		/// In accept mode both boxes become read-only, CheckCarNo treats the number as correct, and
		/// saving sends nothing to the dispatchers.
		/// </summary>
		public bool AcceptMode {
			get { return _acceptMode; }
			set {
				_acceptMode = value;
				this.textBoxCarNo.ReadOnly = value;
				this.textBoxCarNoRegion.ReadOnly = value;
			}
		}

		private CarDescription _loadedDscr;

		/// <summary>
		/// Releases the previously held description before taking a reference on the new one, so
		/// exactly one reference is held; Dispose releases the last.
		/// </summary>
		public void SetDsc (CarDescription dsc) {
			if (_loadedDscr != null)
				_loadedDscr.Release ();
			_loadedDscr = dsc;
			dsc.AddRef ();
			CarNo = dsc.PrintableName;
		}
		#region DeleteVisible
		/// <summary>
		/// The panel height changes only on a real transition, so setting the same value twice does
		/// not resize it twice; with the designer's 136 and a button height of 23, disabling gives
		/// 113 and enabling restores 136.
		/// </summary>
		private bool DeleteEnabled {
			get { return buttonDel.Enabled; }
			set {
				if (value == true)
					if (!buttonDel.Enabled) {
						buttonDel.Enabled = true;
						panelButtons.Height += buttonDel.Height;
					}
				if (value == false)
					if (buttonDel.Enabled) {
						buttonDel.Enabled = false;
						panelButtons.Height -= buttonDel.Height;
					}
			}
		}
		#endregion

		private string CarNo {
			get {
				// Joins the two boxes with '|' only when the region is non-empty: "x123yz" and
				// "77" give "x123yz|77", an empty region gives "x123yz".
				System.Text.StringBuilder sb = new System.Text.StringBuilder ();
				sb.Append (textBoxCarNo.Text);
				if (textBoxCarNoRegion.Text != "") {
					sb.Append ('|');
					sb.Append (textBoxCarNoRegion.Text);
				}
				return sb.ToString ();
			}
			set {
				// The flag makes the TextChanged-driven CheckCarNo calls return early while the
				// two boxes are filled one after the other, so the check runs once at the end on
				// the complete number.
				_onCarNoSet = true;
				// Null clears both boxes and returns without checking or moving focus.
				if (value == null) {
					textBoxCarNo.Text = null;
					textBoxCarNoRegion.Text = null;
                    _onCarNoSet = false;
					return;
				}
				// Splits at the first '|': "x123yz|77" gives main "x123yz" and region "77";
				// without a bar the region is cleared.
				int index = value.IndexOf('|');
				if (index != -1) {
					textBoxCarNo.Text = value.Substring (0, index);
					textBoxCarNoRegion.Text = value.Substring (index + 1);
				} else {
					textBoxCarNo.Text = value;
					textBoxCarNoRegion.Text = null;
				}
				_onCarNoSet = false;
				CheckCarNo ();
				CheckFocus ();
			}
		}
		
		/// <summary> Проверят корректность длины номера </summary>
		private bool IsCarNoLenghtCorrect()
		{
			// True only for a main part of at least 5 characters and a region of at least 2, with
			// the marker never counting as valid.
			if (textBoxCarNo.Text == "неопознан")
				return false;
			if (textBoxCarNo.TextLength < 5)
				return false;
			if (textBoxCarNoRegion.TextLength < 2)
				return false;
			return true;
		}
		/// <summary> Проверяет не пустой ли номер </summary>
		private bool IsCarNoNotNull()
		{
			// Looks only at the main part's length; the region is ignored.
			if (textBoxCarNo.TextLength < 5)
				return false;
			return true;
		}

        /// <summary> Вызывается при каждом изменениии номера:
        /// нажатие любой клавиши меняет содержимое, регион, неопознан</summary>
        private void CheckCarNo ()
		{
			if (_onCarNoSet)
				return;
			bool unrecognise;
			bool correctNumber;

			string carNo = CarNo;

			// Subscribers are first sent null to clear old times, then sent fresh times if the
			// number proves correct.
			this.ChannelTimesChanged?.Invoke (null);
			bool registered = false;
			if (_acceptMode) {
				unrecognise = false;
				correctNumber = true;
			} else {
				unrecognise = textBoxCarNo.Text == "неопознан";
				correctNumber = CarDescription.IsNumberCorrect(CarNo);
			}
            
			if (correctNumber) {
				// A null result means the number is not registered.
				_currentOwner = RegCarsRequester.GetCarDescriptionEx(carNo);
				registered = (_currentOwner != null);
				if (ChannelTimesChanged != null) {
					DateTime alertTime = _loadedDscr.time;
					ChannelTime [] times = RegCarsRequester.GetCarLastTimes (carNo, alertTime);

					ChannelTimesChanged (times);
				}
			} else
				_currentOwner = null;
			// The list is emptied first; the unrecognised branch leaves it empty and hides its
			// button.
			_formCarNoList.Clear ();
			// The caption set on buttonDel in each branch is what buttonDel_Click later switches
			// on.
			if (registered) {
				string [] carNos = CarOwnersRequester.GetSimilarNumbers (carNo, true);
				_formCarNoList.SetCarNo (carNos);
				buttonList.Visible = !_formCarNoList.IsEmpty;
				if (_acceptMode)
					labelInfo.Text = "Тревога";
				else
					labelInfo.Text = "Номер зарегистрирован";

				if (AuthUserHelper.Instance.UserRights.RegOldCarAllow) {
					DeleteEnabled = true;
					buttonDel.Text = EDIT_STRING;
				} else
					DeleteEnabled = false;
				LoadOwner ();
			} else if (correctNumber) {
				_controlCarRegisted.Visible = false;
				string [] strs = CarOwnersRequester.GetSimilarNumbers (carNo, true);
				_formCarNoList.SetCarNo (strs);
				if (_formCarNoList.IsEmpty) {
					labelInfo.Text = "Номер не зарегистрирован";
					buttonList.Visible = false;
				} else {
					labelInfo.Text = (_formCarNoList.CountNumber == 1 ? "В базе найден похожий номер" : "В базе найдены похожие номера");
					buttonList.Visible = true;
				}
                if (AuthUserHelper.Instance.UserRights.RegNewCarAllow) {
					DeleteEnabled = true;
					buttonDel.Text = REGISTER_STRING;
				} else
					DeleteEnabled = false;
			} else if (!unrecognise) {
				_controlCarRegisted.Visible = false;
				string [] strs = CarOwnersRequester.GetSimilarNumbers (carNo, true);
				_formCarNoList.SetCarNo (strs);
				if (_formCarNoList.IsEmpty) {
					labelInfo.Text = "Номер нуждается в коррекции";
					buttonList.Visible = false;
				} else {
					labelInfo.Text = _formCarNoList.CountNumber == 1 ? "В базе найден похожий номер" : "В базе найдены похожие номера";
					buttonList.Visible = true;
				}
				DeleteEnabled = false;
			} else {
				_controlCarRegisted.Visible = false;
				labelInfo.Text = "Номер не определен, отредактируйте его.";
				buttonList.Visible = false;
				if (AuthUserHelper.Instance.UserRights.UnknownCarNoDeleteAllow) {
					DeleteEnabled = true;
					buttonDel.Text = DELETE_STRING;
				} else
					DeleteEnabled = false;
			}
            // && binds tighter than ||, so OK is enabled for a correct number; for a stored car
            // (carId non-zero) with an incorrect, non-marker number whose main part has at least 5
            // characters and UncorrectCarNoSaveAllow; or for the marker with
            // UnknownCarNoSaveAllow. For example, carId 0 with an incorrect, non-marker number
            // leaves OK disabled.
            buttonSave.Enabled = (correctNumber || _loadedDscr.carId != 0 && !correctNumber && AuthUserHelper.Instance.UserRights.UncorrectCarNoSaveAllow && !unrecognise && IsCarNoNotNull ()) || unrecognise && AuthUserHelper.Instance.UserRights.UnknownCarNoSaveAllow;
			buttonSave.BackColor = _acceptMode ? _backColorButtonOKAlrt : (buttonSave.Enabled ? _backColorButtonOKEn : _backColorButtonOKDis);
			buttonSave.Text = _acceptMode ? _demoButtonText : _normalButtonText;
		}


		/// <summary>
		/// Focus goes to OK, then to the delete button, and otherwise to the region box; the Leave
		/// handler then puts the marker back if the main part is empty.
		/// </summary>
		public void CheckFocus () {
			if (buttonSave.Enabled) {
				buttonSave.Focus ();
				return;
			}
			if (buttonDel.Visible && buttonDel.Enabled) {
				buttonDel.Focus ();
				return;
			}
			this.textBoxCarNoRegion.Focus ();
			textBoxCarNo_Leave (null, null);
		}
		private const string _normalButtonText = "ОК";
		private const string _demoButtonText = "Подтвердить";
		private const string DELETE_STRING = "Удалить";
		private const string REGISTER_STRING = "Зарегистрировать";
		private const string EDIT_STRING = "Редактировать";

		
        private void textBoxCarNo_TextChanged (object sender, System.EventArgs e) {
            
			int indexSel;
			indexSel = textBoxCarNo.SelectionStart;
			// Lowercases and normalises the text. Writing it back raises TextChanged again, and
			// that second pass finds nothing to change and runs CheckCarNo. The caret is restored
			// because assigning Text moves it.
			string newStr = DBRequester.DataBaseStrToStr(textBoxCarNo.Text.ToLower());
			if (textBoxCarNo.Text != newStr) {
				textBoxCarNo.Text = newStr;
				if (indexSel != -1)
					textBoxCarNo.SelectionStart = indexSel;
				textBoxCarNo.Focus ();
			} else
				CheckCarNo ();
		}
		
		
		private void textBoxRegion_TextChanged (object sender, System.EventArgs e) {
			CheckCarNo ();
		}

		private void textBoxCarNo_KeyPress (object sender, System.Windows.Forms.KeyPressEventArgs e) {
			// Недопустимые Символы Вырезаем
			if (e.KeyChar == (char)Keys.Enter && buttonSave.Enabled) {
				// A short main part or region blocks saving unless the text is the marker; when
				// the main part is already long enough, focus jumps to the region so it can be
				// completed.
				if ((textBoxCarNo.TextLength < 5 ||
						textBoxCarNoRegion.TextLength < 2) &&
					(!buttonSave.Enabled || textBoxCarNo.Text != "неопознан")) {
					if (textBoxCarNo.TextLength >= 5) {
						textBoxCarNoRegion.Focus();
						textBoxCarNoRegion.SelectAll();
					}
					Beeper.Beep();
				} else
					buttonSave_Click(null, null);
				return;
			}
			// The symbol is checked in upper case; rejected keys beep and are swallowed.
			if (!TextBoxCarChecker.CheckSymbol(char.ToUpper(e.KeyChar))) {
				Beeper.Beep();
				e.Handled = true;
			}
		}

		private void textBoxRegion_KeyPress (object sender, System.Windows.Forms.KeyPressEventArgs e) {
			if (e.KeyChar == (char)Keys.Enter && buttonSave.Enabled) {
				if ((textBoxCarNo.TextLength < 5 || 
						textBoxCarNoRegion.TextLength < 2) &&
					(!buttonSave.Enabled || textBoxCarNo.Text != "неопознан")) {
					// Mirrors the main box's Enter logic, but sends focus back to the main part
					// once the region is long enough.
					if (textBoxCarNoRegion.TextLength >= 2) {
						textBoxCarNo.Focus();
						textBoxCarNo.SelectAll();
					}
					Beeper.Beep();
				} else
					buttonSave_Click(null, null);
				return;
			}
			// Недопустимые Символы Вырезаем
			if (!(char.IsDigit(e.KeyChar) || e.KeyChar == (char)Keys.Back)) {
				// A non-digit typed over a fully selected region clears the region instead of
				// being blocked; otherwise it is swallowed.
				if (textBoxCarNoRegion.SelectedText == textBoxCarNoRegion.Text && textBoxCarNoRegion.Text != "")
					textBoxCarNoRegion.Text = "";
				else
					e.Handled = true;
			}
		}
		
		private bool _alreadyFocused;

		private void textBoxCarNo_Enter (object sender, System.EventArgs e) {
			// The first entry only redirects focus through CheckFocus. Later entries clear the
			// marker so the user types into an empty box.
			if (!_alreadyFocused) {
				_alreadyFocused = true;
				CheckFocus ();
			} else {
				if (textBoxCarNo.Text == "неопознан")
					textBoxCarNo.Text = null;
			}
		}
		
		private void textBoxCarNo_Leave (object sender, System.EventArgs e) {
			// An emptied main part becomes the marker again.
			if (textBoxCarNo.TextLength == 0)
				textBoxCarNo.Text = "неопознан";
		}

		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose ();
				// Drops the reference taken in SetDsc.
				if (_loadedDscr != null)
					_loadedDscr.Release ();
			}
			base.Dispose (disposing);
		}

		public event ChannelTimesChangedHandler ChannelTimesChanged;
		private CarNoRegControl _controlCarRegisted;
		private FormCarNoList _formCarNoList;
		private bool _onCarNoSet;
		private AutoOwnerEx _currentOwner;
		
		private void buttonSave_Click (object sender, System.EventArgs e) {
			
			if (!_acceptMode) {
				// A number containing '*' or one that is too short needs confirmation (default
				// No), but only when similar registered numbers exist.
				if (CarNo != null && -1 != CarNo.IndexOf ('*') || textBoxCarNo.TextLength < 5 || textBoxCarNoRegion.TextLength < 2) {
					if (!_formCarNoList.IsEmpty)
						if (MessageBox.Show(this, "Имеется совпадения с зарегистрированными номерами, сохранить некорректный номер?", App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
							!= DialogResult.Yes)
							return;
				}
				// A marker number is saved without a region, so CarNo becomes just "неопознан".
				if (textBoxCarNo.Text == "неопознан")
					textBoxCarNoRegion.Text = "";
				// A changed number is sent as a correction; a stored "|" counts as equal to the
				// marker. An unchanged number is confirmed instead, either by re-sending the
				// original or by removing the car from the alert list.
				if(_loadedDscr.carNo != CarNo && !(_loadedDscr.carNo == "|" && CarNo == "неопознан"))
				{
					if(_loadedDscr.carId == 0L)
						RealtimeCarCorrectionDispatcher.Instance.OnUserCorrection(CarNo, _loadedDscr.channelIndex);
					else
						AlertDispather.Instance.UpdateCarNoWithoutDirection(_loadedDscr.carId, CarNo, true);
				}
				else
				{
					if(_loadedDscr.carId == 0)
						RealtimeCarCorrectionDispatcher.Instance.OnUserCorrection(_loadedDscr.carNo, _loadedDscr.channelIndex);
					else
						AlertDispather.Instance.RemoveCarFromList(_loadedDscr.carId);
				}
			}
			if (this.EditFinished != null)
				EditFinished ();
			_acceptMode = false;
		}

		public event ModalDialogShowHandler ModalDialogShow;
        /// <summary>Кнопка Удалить/Зарегистрировать/Редактировать
        /// Удаляет номер либо вызывает CarNoCorrectForm для вставки нового
        /// зарегистрированного номера в БД или его редактирования</summary>
        private void buttonDel_Click (object sender, EventArgs e) {
			
			// The caption comes from the constants set in CheckCarNo; any other caption throws.
			string text = ((Button)sender).Text;

			switch (text) {
			case DELETE_STRING:
				{
					AlertDispather.Instance.DeleteCarFromDB(_loadedDscr, true);
					EditFinishedHandler handler = this.EditFinished;
					if (handler != null)
						handler();
					return;
				}
			case REGISTER_STRING:{
					AutoOwner carDesc = AutoOwner.Empty ();
					carDesc.CarNo = CarNo;
					#region Открытие Формы CarNoCorrectFormo
					if (ModalDialogShow != null) ModalDialogShow (true);
					// The dialog starts from an empty owner holding the typed number, and
					// listeners are told a modal dialog is open until it closes.
					using (CarNoCorrectForm correctForm = new CarNoCorrectForm (carDesc, _loadedDscr.carImage)) {
						if (correctForm.ShowDialog (this) == DialogResult.OK)
							LoadOwner (correctForm.AutoOwner);
					}
					// Rechecks afterwards so the label, buttons and owner view reflect what the
					// dialog saved.
					CheckCarNo ();
					if (ModalDialogShow != null) ModalDialogShow (false);
					#endregion
					return;
				}
			case EDIT_STRING: {
					// Edits the owner found by the last check.
					AutoOwner carDesc = _currentOwner;

					#region Открытие Формы CarNoCorrectFormo
					if (ModalDialogShow != null) ModalDialogShow (true);
					using (CarNoCorrectForm correctForm = new CarNoCorrectForm (carDesc, _loadedDscr.carImage)) {
						if (correctForm.ShowDialog (this) == DialogResult.OK)
							LoadOwner (correctForm.AutoOwner);
					}
					CheckCarNo ();
					if (ModalDialogShow != null) ModalDialogShow (false);
					#endregion
					return;
				}
			}
			throw new Exception();
		}

		private void LoadOwner () {
			_controlCarRegisted.Visible = true;
			// Shows whatever owner the last lookup or dialog produced.
			_controlCarRegisted.SetDescription (_currentOwner);
		}

		private void LoadOwner (AutoOwner description) {
			// Rebuilds the current owner from the dialog result and looks up its group description
			// by division before showing it.
			_currentOwner = new AutoOwnerEx (
				description.CarNo, description.OwnerName,
				description.Model, description.Mark,
				description.Division,
				null,
				description.ImageBytes, description.Color);


			_currentOwner.groupDescription = GroupsRequestor.GetDescription (_currentOwner.Division);
			LoadOwner ();
		}

		public event EditFinishedHandler EditFinished;
		private void buttonList_Click (object sender, EventArgs e) {
			// Right-aligns the list under the button: with a button at x 176, width 32 and a form
			// 200 wide, x is 176 + 32 − 200 = 8 and y is 0 + 44 = 44, converted to screen
			// coordinates.
			_formCarNoList.Location = this.PointToScreen (new System.Drawing.Point (buttonList.Location.X + buttonList.Width - _formCarNoList.Width, buttonList.Location.Y + buttonList.Height));
			_formCarNoList.Show ();
		}

		void _formCarNoList_CarNoChanged (string carNo) {
			// Goes through the setter, so the picked number is rechecked and focus is moved.
			CarNo = carNo;
		}
	}
}
