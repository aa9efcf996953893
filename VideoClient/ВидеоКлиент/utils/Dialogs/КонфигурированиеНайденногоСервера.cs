using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using vi;

using ВидеоКлиент.Imp;
using Clients;

namespace ВидеоКлиент.utils.Dialogs
{
  public class КонфигурированиеНайденногоСервера : CommonControls.Dialogs.ДиалогBase
    , IСлушательСменыАктивногоНайденногоСервера
  {
    /// <summary>
    /// Hides the base Text and shows the caption in label_Text; log messages are prefixed with this
    /// caption.
    /// </summary>
    public string Text
    {
      get { return label_Text.Text; }
      set { label_Text.Text = value; }
    }

    public string Mask
    {
      get { return mask.Text; }
    }

    private TextBox ip;
    private TextBox mask;
    private Label label1;
    private Label label2;

    /// <summary>
    /// Discards anything the user typed: the address field is reset to the server's IP and the mask
    /// to its default on every call, including calls made through the server-change callback.
    /// </summary>
    public void Init(НайденныйСервер сервер)
    {
      this.сервер = сервер;
      this.ip.Text = сервер.IP;
      mask.Text = "255.255.255.0";
      Text = "Конфигурирование сервера " + сервер.IP;
    }

    private Button button_Поиск;
    private GroupBox groupBox1;
    private Button button_OK;
    private Button button_Отмена;
    private Panel panel_Подложка;
    private Label label_Text;
    private Button button_X;

    private Clients.IUDPClient client;
    private string имя;
    private string пароль;
    private ILogSystem logSystem;
    private НайденныйСервер сервер;

    public КонфигурированиеНайденногоСервера( string имя, string пароль, НайденныйСервер сервер, IUDPClient client, ILogSystem logSystem)
    {
      // Must run before Init, because Init writes into ip, mask and label_Text, which stay null
      // until they are created here.
      InitializeComponent();

      this.имя = имя;
      this.пароль = пароль;

      this.client = client;
      this.logSystem = logSystem;

      Init(сервер);
    }


    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(КонфигурированиеНайденногоСервера));
      this.ip = new System.Windows.Forms.TextBox();
      this.mask = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.button_Поиск = new System.Windows.Forms.Button();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.button_OK = new System.Windows.Forms.Button();
      this.button_Отмена = new System.Windows.Forms.Button();
      this.panel_Подложка = new System.Windows.Forms.Panel();
      this.button_X = new System.Windows.Forms.Button();
      this.label_Text = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.panel_Подложка.SuspendLayout();
      this.SuspendLayout();
      // 
      // ip
      // 
      resources.ApplyResources(this.ip, "ip");
      this.ip.Name = "ip";
      // 
      // mask
      // 
      resources.ApplyResources(this.mask, "mask");
      this.mask.Name = "mask";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // button_Поиск
      // 
      resources.ApplyResources(this.button_Поиск, "button_Поиск");
      this.button_Поиск.Name = "button_Поиск";
      this.button_Поиск.Click += new System.EventHandler(this.button_Поиск_Click);
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.ip);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.button_Поиск);
      this.groupBox1.Controls.Add(this.mask);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // button_OK
      // 
      resources.ApplyResources(this.button_OK, "button_OK");
      this.button_OK.Name = "button_OK";
      this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
      // 
      // button_Отмена
      // 
      this.button_Отмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.button_Отмена, "button_Отмена");
      this.button_Отмена.Name = "button_Отмена";
      this.button_Отмена.Click += new System.EventHandler(this.button_Отмена_Click);
      // 
      // panel_Подложка
      // 
      resources.ApplyResources(this.panel_Подложка, "panel_Подложка");
      this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
      this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel_Подложка.Controls.Add(this.button_X);
      this.panel_Подложка.Controls.Add(this.label_Text);
      this.panel_Подложка.Controls.Add(this.groupBox1);
      this.panel_Подложка.Controls.Add(this.button_OK);
      this.panel_Подложка.Controls.Add(this.button_Отмена);
      this.panel_Подложка.Name = "panel_Подложка";
      // 
      // button_X
      // 
      resources.ApplyResources(this.button_X, "button_X");
      this.button_X.Name = "button_X";
      this.button_X.Click += new System.EventHandler(this.button_Отмена_Click);
      // 
      // label_Text
      // 
      resources.ApplyResources(this.label_Text, "label_Text");
      this.label_Text.Name = "label_Text";
      // 
      // КонфигурированиеНайденногоСервера
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.panel_Подложка);
      this.Name = "КонфигурированиеНайденногоСервера";
      this.groupBox1.ResumeLayout(false);
      this.panel_Подложка.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private void button_Поиск_Click(object sender, EventArgs e)
    {
      // Assigned by the out parameter but read only when the call returns true.
      string str;
      bool bRet = false;

      try
      {
        // On a false result the address field is left unchanged; only an exception is logged.
        bRet = client.SearchFreeIPAddress(out str);
      }
      catch (Exception ex)
      {
        string mes = Text + ". Ошибка при поиске свободного адреса : " + ex.Message;
        logSystem.log_добавитьСобытие(new Событие(mes, ТипСобытияEnum.Error));
        return;
      }

      if (bRet)
      {
        ip.Text = str;
      }
    }

    private void button_OK_Click(object sender, EventArgs e)
    {
      System.Net.IPAddress adr = null;
      // This local shadows the mask field, so the text box below has to be reached through
      // this.mask.
      System.Net.IPAddress mask = null;
      try
      {
        // Any parse exception is caught and reported as a generic invalid-address warning, so the
        // exception's own message is not logged.
        adr = System.Net.IPAddress.Parse(ip.Text);
      }
      catch (Exception)
      {
        string mes = Text + ". Ошибка: Задан неверный IP-адрес";
        logSystem.log_добавитьСобытие(new Событие(mes, ТипСобытияEnum.Warning));
        return;
      }
      try
      {
        // An empty mask is rejected here explicitly so it is logged with the mask message rather
        // than surfacing as a parse error.
        if (this.mask.Text == string.Empty) throw new Exception();
        mask = System.Net.IPAddress.Parse(this.mask.Text);
      }
      catch (Exception)
      {
        string mes = Text + ". Ошибка: Задана неверная маска";
        logSystem.log_добавитьСобытие(new Событие(mes, ТипСобытияEnum.Warning));
        return;
      }

      try
      {
        // Runs only after both values parse; its exception message is logged as a warning and the
        // dialog stays open for correction.
        ВидеоКлиент.Imp.Сервер.проверкаIP(adr, mask);
      }
      catch (Exception ex)
      {
        string mes = Text + ". " + ex.Message;
        logSystem.log_добавитьСобытие(new Событие(mes, ТипСобытияEnum.Warning));
        return;
      }
      
      try
      {
        // Sends the normalized forms from IPAddress rather than the raw text, so the server
        // receives the parsed values.
        client.NetIPCfg(имя, пароль , сервер.INN,adr.ToString(), mask.ToString());
      }
      catch (Exception ex)
      {
        string mes = Text + ". Ошибка: " + ex.Message;
        logSystem.log_добавитьСобытие(new Событие(mes, ТипСобытияEnum.Error));
        return;
      }
      // The dialog result is OK only when the send succeeds; every earlier failure returns with
      // the dialog still open.
      dialogResult = DialogResult.OK;

      Закрыть();
    }

    /// <summary>
    /// The X button in the header panel is also wired to this handler, so it closes the dialog
    /// exactly as Cancel does.
    /// </summary>
    private void button_Отмена_Click(object sender, EventArgs e)
    {
      Закрыть();
    }


    #region IСлушательСменыАктивногоНайденногоСервера Members

    public void сменаНайденногоСервера(НайденныйСервер сервер)
    {
      // Replaces the stored server as well as the fields, so a later OK sends the new server's
      // INN.
      Init(сервер);
    }


    #endregion
  }
}
