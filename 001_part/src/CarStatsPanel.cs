/*
 * Shows one RepairStat row for each repair entity of the player's car. Rows are built once and
 * refreshed on every enable, and health values are coloured through a gradient.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This panel goes in the car's interface HUD and displays 
/// the repair statuses of each important part on the vehicle.
/// </summary>
public class CarStatsPanel : MenuPanel
{
	private List<RepairStat> _repairStats = new List<RepairStat>();

	[SerializeField] private RepairStat _repairStatPrefab;
	[SerializeField] private Transform _repairStatParent;

	[SerializeField] private Gradient _healthGradient;

	protected override void HandleInput()
	{

	}

	protected override void OnPanelEnable()
	{
		base.OnPanelEnable();
		// Rows are built only once. If PlayerCar is still null on the first enable,
		// InitRepairStats returns without building anything and the next enable tries again.
		if (_repairStats.Count <= 0)
			InitRepairStats(GameUIManager.Instance.PlayerCar?.AllRepairEntities);

		UpdateMenu();

		// Lays out the new rows in this frame instead of waiting for the next layout pass.
		UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_repairStatParent as RectTransform);
	}

	public override void UpdateMenu()
	{
		foreach (RepairStat repairStat in _repairStats)
		{
			repairStat.Update();
		}
	}

	private void InitRepairStats(List<RepairEntity> repairEntities)
	{
		if (repairEntities == null)
			return;

		foreach (RepairEntity repairEntity in repairEntities)
		{
			RepairStat repairStat = Instantiate(_repairStatPrefab, _repairStatParent);
			repairStat.Init(repairEntity, this);
			_repairStats.Add(repairStat);
		}
	}

	public Color GetHealthColor(float repairEntityHealth)
	{
		// Health runs from 0 to 100 and is scaled to the gradient's 0-1 range, so 75 evaluates at
		// 0.75.
		return _healthGradient.Evaluate(repairEntityHealth / 100);
	}
}
