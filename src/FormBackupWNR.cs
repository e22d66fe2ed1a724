/*
 * Automatically drives the base backup wizard to a transaction-log backup of one database. The
 * constructor stores the completion callback, then simulates Next clicks through the instance,
 * database and timing pages. After each click it checks which tab is showing and throws if it is
 * not the expected one. Once setup is done, Back stays disabled and the step label is renumbered
 * from tab 4 onward.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;

namespace SQLSrvGUI
{
	public class FormBackupWNR : FormBackup
	{
		private System.ComponentModel.IContainer components;
		
		public FormBackupWNR( FormMain parent, string instName, 
			string dbName, AsyncCallback backupEndCallback ) : base(parent)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			this.backupEndCallback = backupEndCallback;

			// Any failing step throws out of the constructor, so no half-configured form is
			// returned.
			InitParentWithParams( instName, dbName );
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private void InitParentWithParams( string instName, string dbName )
		{
			// 设置实例
			cbInstance.Text = instName;			
			btnNext_Click( btnNext, new EventArgs() );
			if( this.tabControlSteps.SelectedIndex != 1 )
			{
				throw( new Exception("无法设置实例为" + instName) );
			}
			
			// Fewer than four nodes in the whole tree is treated as a failed database listing.
			if( this.treeViewDB.AllNodesCount < 4 )
			{
				throw( new Exception("无法初始化数据库列表"));
			}

			// Log mode is chosen here, and the DISABLE check below reads image indexes that are
			// already on the tree.
			rdBtnFull.Checked = false;
			rdBtnLog.Checked = true;

			// 设置选择数据库
			bool bFind = false;
			foreach( TreeListNode instNode in this.treeViewDB.Nodes[0].Nodes  )
			{
				// Every node's image index is reset to EMPTY first, so that only the node matching
				// dbName and its parents show another state. A database whose node shows DISABLE
				// cannot take a log backup and throws.
				instNode.SelectImageIndex = instNode.ImageIndex = (int)TreeImageIndex.EMPTY;
				foreach( TreeListNode node in instNode.Nodes )
				{
					if( (string)node[0] == dbName )
					{
						if( node.ImageIndex == (int)TreeImageIndex.DISABLE )
						{
							throw( new Exception("无法设置数据库为" + 
								dbName + "：\n该数据库未进行完全备份或未启用日志，不能执行日志备份！") );
						}
						bFind = true;
						node.SelectImageIndex = node.ImageIndex = (int)TreeImageIndex.INCLUDE;
						// The root and the instance that contains the match both get PART_INCLUDE,
						// which marks a partial selection beneath them.
						this.treeViewDB.Nodes[0].SelectImageIndex = 
							this.treeViewDB.Nodes[0].ImageIndex = 
							instNode.SelectImageIndex = instNode.ImageIndex = (int)TreeImageIndex.PART_INCLUDE;
					}
					else
					{
						node.SelectImageIndex = node.ImageIndex = (int)TreeImageIndex.EMPTY;
					}
				}
			}
			if( !bFind )
			{
				throw( new Exception("无法设置数据库为" + dbName ) );				
			}

			btnNext_Click( btnNext, new EventArgs() );
			if( this.tabControlSteps.SelectedIndex != 3 )
			{
				throw( new Exception("无法设置数据库为" + dbName ) );				
			}
			
			// The handler is attached before the third click, so it also runs for the move to tab
			// 4 and labels that tab as step one.
			this.tabControlSteps.SelectedIndexChanged +=
				new System.EventHandler( this.tabControlSteps_SelectedIndexChangedHier );
			btnNext_Click( btnNext, new EventArgs() );
			if( this.tabControlSteps.SelectedIndex != 4 )
			{
				throw( new Exception("无法设置执行时间为立即执行") );				
			}

			btnBack.Enabled = false;//上面两行导致tab 页改变, 因此需要改变按钮状态
			bdDetail.OptSet.bNoRecovery = true;
		}

		private void tabControlSteps_SelectedIndexChangedHier(object sender, System.EventArgs e)
		{
			// Back stays disabled on tabs up to 4, so the user cannot return to the pages that
			// were filled in automatically.
			if( this.tabControlSteps.SelectedIndex <= 4 )
			{
				this.btnBack.Enabled = false;		
			}

			switch( this.tabControlSteps.SelectedIndex )
			{
				case 4:
					this.lblDesc.Text = "备份第一步:";
					break;
				case 5:
					this.lblDesc.Text = "备份第二步:";
					break;
				case 6:
					this.lblDesc.Text = "备份第三步:";
					break;
				// Any tab outside 4–6, such as tab 7, gets the error label.
				default:
					this.lblDesc.Text = "出错啦:";
					break;
			}
		}

	}
}
