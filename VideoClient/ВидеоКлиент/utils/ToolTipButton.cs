/*
 * A bordered panel holding a bold red centred label. It is visible only while its message is
 * non-empty, and it shows that message in a warning balloon while the mouse is over the label or
 * when the label is clicked.
 */
using System;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
public class ToolTipButton : Panel
{	
	private BalloonCS.HoverBalloon balloon;

	private string toolTipMsg = string.Empty;
	public string ToolTip
	{
		get { return toolTipMsg; }
		set
		{
			toolTipMsg = value;

			// Setting an empty message hides the whole control; any other value shows it.
			this.Visible = value != string.Empty;
		}
	}

	private Label label;

	/// <summary>
	/// Write-only; changes only the label caption, not the balloon message.
	/// </summary>
	public string Text
	{
		set { label.Text = value; }
	}

	public ToolTipButton()
	{
		this.BorderStyle = BorderStyle.FixedSingle;

		label = new Label();
		label.Dock = DockStyle.Fill;
		label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		label.ForeColor = System.Drawing.Color.Red;
		label.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
		label.MouseEnter += new EventHandler(label_MouseEnter);
		label.MouseLeave += new EventHandler(label_MouseLeave);
		label.Click += new EventHandler(label_Click);

		this.Controls.Add(label);

		balloon = new BalloonCS.HoverBalloon();
		balloon.Title = "Внимание!";
		balloon.TitleIcon = BalloonCS.TooltipIcon.Warning;
	}

	/// <summary>
	/// The balloon is bound to the label's window handle, so the binding is made once this
	/// control's handle exists.
	/// </summary>
	protected override void OnHandleCreated(EventArgs e)
	{
		base.OnHandleCreated(e);

		balloon.SetToolTip(label.Handle, false);
	}

	void label_MouseEnter(object sender, EventArgs e)
	{
		label.BackColor = System.Drawing.SystemColors.ControlLightLight;
		balloon.Text = toolTipMsg;
	}

	/// <summary>
	/// Clearing the balloon text and restoring the panel colour undoes what MouseEnter set.
	/// </summary>
	void label_MouseLeave(object sender, EventArgs e)
	{
		label.BackColor = this.BackColor;
		balloon.Text = string.Empty;
	}

	void label_Click(object sender, EventArgs e)
	{
		balloon.Text = toolTipMsg;
	}
}
}
