/*
 * Shows one repair entity's name and health, rebuilt every frame, with the health colored by the
 * car stats panel. Init must run before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepairStat : MonoBehaviour
{
    [Header("Repair Info")]
	[SerializeField]
    private Text _entityName;
	[SerializeField]
    private Text _entityHealth;

    private RepairEntity _repairEntity;
    private CarStatsPanel _carStatsPanel;

    public void Init(RepairEntity repairEntity, CarStatsPanel carStatsPanel)
    {
        _repairEntity = repairEntity;
        _carStatsPanel = carStatsPanel;
    }

    public void Update()
    {
        _entityName.text = _repairEntity.Name;
        _entityHealth.text = _repairEntity.health.ToString();
        _entityHealth.color = _carStatsPanel.GetHealthColor(_repairEntity.health);
    }
}
