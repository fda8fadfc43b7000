/*
 * Serves the shared catalog data for space planning: FFE catalogs with their items, room type
 * codes with room type FFE requirements, department codes, and a project's settings. Each service
 * is a thin layer over injected repositories, and its list methods sort by name or code. Inserts
 * that take an ExternalId fill an empty one with a new GUID string before storing. Deletes by
 * integer id first load the row and do nothing when it is missing. Deleting or duplicating a
 * catalog works across the catalog and item repositories, and reads or deletes the items through
 * the catalog's ExternalId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.FFECatalog;
using static AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository.FFECatalogRepository;

namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    /// <summary>
    /// Catalogs are looked up either by integer Id or by string ExternalId, while item and category
    /// queries take the catalog's ExternalId as their catalogId.
    /// </summary>
    public interface IFFECatalogService
    {
        IEnumerable<FFECatalog> GetAll();
        IEnumerable<FFECatalog> GetCatalog();
        FFECatalog Get(int id);
        FFECatalog Get(string externalId);
        FFECatalogModel GetCatalogById(string externalId);
        void Insert(FFECatalog catalog);
        void Update(FFECatalog catalog);
        void Delete(int id);
        void Duplicate(int id);
        IEnumerable<FFECatalogItem> GetCatalogItems(string catalogId);
        IEnumerable<FFECatalogItemModel> GetCatalogItemsForExport(string catalogId);
        FFECatalogItem GetCatalogItem(int id);
        void InsertItem(FFECatalogItem item);
        void UpdateItem(FFECatalogItem item);
        void DeleteItem(int id);
        IEnumerable<FFECategory> GetCategories(string catalogId);
        IEnumerable<FFESubCategory> GetSubcategories(string catalogId);
        IEnumerable<RoomTypeFFERequirement> GetRoomTypeFFERequirements(int projectId);
        void CleanRoomTypeFFERequirements(int projectId);
    }

    /// <summary>The server's FFE catalogs and their items.</summary>
    public class FFECatalogService : IFFECatalogService
    {
        /// <summary>
        /// Held as the concrete repository type, unlike the item repository, which is injected
        /// through its interface.
        /// </summary>
        private readonly FFECatalogRepository _catalogRepository;
        private readonly IFFECatalogItemRepository _itemRepository;

        public FFECatalogService(FFECatalogRepository catalogRepository, IFFECatalogItemRepository itemRepository)
        {
            _catalogRepository = catalogRepository;
            _itemRepository = itemRepository;
        }

        public IEnumerable<FFECatalog> GetAll() => _catalogRepository.GetAll();

        public IEnumerable<FFECatalog> GetCatalog() => GetAll().OrderBy(c => c.Name);

        public FFECatalog Get(int id) => _catalogRepository.GetById(id);

        /// <summary>
        /// A null or empty ExternalId returns null without calling the repository.
        /// </summary>
        public FFECatalog Get(string externalId) => string.IsNullOrEmpty(externalId) ? null : _catalogRepository.GetById(externalId);

        /// <summary>
        /// Returns null when no catalog matches; otherwise the catalog with its items, read at once
        /// with ToList so the model holds a fixed list.
        /// </summary>
        public FFECatalogModel GetCatalogById(string externalId)
        {
            var catalog = Get(externalId);
            return catalog == null ? null : new FFECatalogModel { Catalog = catalog, CatalogItems = GetCatalogItems(externalId).ToList() };
        }

        public void Insert(FFECatalog catalog)
        {
            // An ExternalId the caller already set is kept; only a null or empty one is replaced
            // by a fresh GUID string.
            if (string.IsNullOrEmpty(catalog.ExternalId)) catalog.ExternalId = Guid.NewGuid().ToString();
            _catalogRepository.Insert(catalog);
        }

        /// <summary>
        /// The entity goes to the repository as given; unlike Insert, no ExternalId is filled in
        /// here.
        /// </summary>
        public void Update(FFECatalog catalog) => _catalogRepository.Update(catalog);

        /// <summary>Deletes the catalog with its items.</summary>
        public void Delete(int id)
        {
            // Loaded by integer Id first because both deletes below are keyed by the catalog's
            // ExternalId; an unknown Id deletes nothing.
            var catalog = Get(id);
            if (catalog == null) return;
            // Items are removed before the catalog, so no item is left behind for a catalog that
            // is gone.
            _itemRepository.DeleteItemsByCatalogId(catalog.ExternalId);
            _catalogRepository.Delete(catalog.ExternalId);
        }

        /// <summary>Copies a catalog and its items under the name "Copy of ...".</summary>
        public void Duplicate(int id)
        {
            var source = Get(id);
            // Only Name and IsActive are carried over, and the copy gets its own ExternalId; a
            // source named Kitchen gives a copy named Copy of Kitchen.
            var copy = new FFECatalog { ExternalId = Guid.NewGuid().ToString(), Name = "Copy of " + source.Name, IsActive = source.IsActive };
            _catalogRepository.Insert(copy);
            // Items are read by the source's ExternalId and each is turned into a new row: Id 0
            // and a new ExternalId so the source item is not overwritten, and FFECatalogId taken
            // from copy.Id as it stands after the catalog insert above, which is why the catalog
            // is inserted first.
            foreach (var item in GetCatalogItems(source.ExternalId))
            {
                item.Id = 0;
                item.ExternalId = Guid.NewGuid().ToString();
                item.FFECatalogId = copy.Id;
                _itemRepository.Insert(item);
            }
        }

        /// <summary>
        /// A null or empty catalog id yields an empty sequence without a repository call.
        /// </summary>
        public IEnumerable<FFECatalogItem> GetCatalogItems(string catalogId) =>
            string.IsNullOrEmpty(catalogId) ? Enumerable.Empty<FFECatalogItem>() : _itemRepository.GetItemsByCatalogId(catalogId);

        /// <summary>
        /// Flattens each item to the seven export columns and builds the list here, so the item
        /// query runs once.
        /// </summary>
        public IEnumerable<FFECatalogItemModel> GetCatalogItemsForExport(string catalogId) =>
            GetCatalogItems(catalogId).Select(i => new FFECatalogItemModel
            {
                FFECode = i.FFECode, Name = i.Name, Category = i.Category, Subcategory = i.Subcategory,
                ItemCode = i.ItemCode, Family = i.Family, IsModeled = i.IsModeled
            }).ToList();

        public FFECatalogItem GetCatalogItem(int id) => _itemRepository.GetById(id);

        public void InsertItem(FFECatalogItem item)
        {
            // Same ExternalId rule as for catalogs.
            if (string.IsNullOrEmpty(item.ExternalId)) item.ExternalId = Guid.NewGuid().ToString();
            _itemRepository.Insert(item);
        }

        public void UpdateItem(FFECatalogItem item) => _itemRepository.Update(item);

        public void DeleteItem(int id)
        {
            // The repository deletes by entity, so the item is loaded first; a missing id is a
            // no-op.
            var item = _itemRepository.GetById(id);
            if (item != null) _itemRepository.Delete(item);
        }

        /// <summary>
        /// Categories and subcategories come from the catalog repository for the given catalog id,
        /// while items come from the item repository.
        /// </summary>
        public IEnumerable<FFECategory> GetCategories(string catalogId) => _catalogRepository.GetCategories(catalogId);

        public IEnumerable<FFESubCategory> GetSubcategories(string catalogId) => _catalogRepository.GetSubcategories(catalogId);

        /// <summary>
        /// Read through the item repository, keyed by the project's integer id rather than a
        /// catalog id.
        /// </summary>
        public IEnumerable<RoomTypeFFERequirement> GetRoomTypeFFERequirements(int projectId) => _itemRepository.GetByProjectId(projectId);

        public void CleanRoomTypeFFERequirements(int projectId) => _itemRepository.CleanRoomTypeFFERequirements(projectId);
    }

    /// <summary>
    /// Room type codes and room type FFE requirements, each addressed by integer id.
    /// </summary>
    public interface IRoomTypeCodeService
    {
        IEnumerable<RoomTypeCode> GetRoomTypeCodes();
        void CreateRoomTypeCode(RoomTypeCode roomTypeCode);
        void UpdateRoomTypeCode(RoomTypeCode roomTypeCode);
        void DeleteRoomTypeCode(int id);
        RoomTypeFFERequirement GetFFERequirement(int id);
        void InsertFFERequirement(RoomTypeFFERequirement requirement);
        void UpdateFFERequirement(RoomTypeFFERequirement requirement);
        void DeleteFFERequirement(int id);
    }

    /// <summary>The server's room type codes, and the FFE requirements of room types.</summary>
    public class RoomTypeCodeService : IRoomTypeCodeService
    {
        private readonly IRoomTypeRepository _roomTypeRepository;
        private readonly IRoomTypeCodeRepository _roomTypeCodeRepository;
        private readonly IRoomTypeFFERequirementRepository _ffeRequirementRepository;

        public RoomTypeCodeService(IRoomTypeRepository roomTypeRepository, IRoomTypeCodeRepository roomTypeCodeRepository, IRoomTypeFFERequirementRepository ffeRequirementRepository)
        {
            _roomTypeRepository = roomTypeRepository;
            _roomTypeCodeRepository = roomTypeCodeRepository;
            _ffeRequirementRepository = ffeRequirementRepository;
        }

        /// <summary>
        /// Ordered by Code.
        /// </summary>
        public IEnumerable<RoomTypeCode> GetRoomTypeCodes() => _roomTypeCodeRepository.GetAll().OrderBy(c => c.Code);

        public void CreateRoomTypeCode(RoomTypeCode roomTypeCode) => _roomTypeCodeRepository.Insert(roomTypeCode);

        public void UpdateRoomTypeCode(RoomTypeCode roomTypeCode) => _roomTypeCodeRepository.Update(roomTypeCode);

        public void DeleteRoomTypeCode(int id)
        {
            // Loaded before deleting because the repository deletes by entity; an unknown id is
            // skipped.
            var code = _roomTypeCodeRepository.GetById(id);
            if (code != null) _roomTypeCodeRepository.Delete(code);
        }

        public RoomTypeFFERequirement GetFFERequirement(int id) => _ffeRequirementRepository.GetById(id);

        public void InsertFFERequirement(RoomTypeFFERequirement requirement)
        {
            // Same ExternalId rule as the catalog services: set only when null or empty.
            if (string.IsNullOrEmpty(requirement.ExternalId)) requirement.ExternalId = Guid.NewGuid().ToString();
            _ffeRequirementRepository.Insert(requirement);
        }

        public void UpdateFFERequirement(RoomTypeFFERequirement requirement) => _ffeRequirementRepository.Update(requirement);

        public void DeleteFFERequirement(int id)
        {
            // A missing requirement is skipped.
            var requirement = _ffeRequirementRepository.GetById(id);
            if (requirement != null) _ffeRequirementRepository.Delete(requirement);
        }
    }

    public interface IDepartmentCodeService
    {
        IEnumerable<DepartmentCode> GetDepartmentCodes();
        void CreateDepartmentCode(DepartmentCode departmentCode);
        void UpdateDepartmentCode(DepartmentCode departmentCode);
        void DeleteDepartmentCode(int id);
    }

    /// <summary>The server's department codes.</summary>
    public class DepartmentCodeService : IDepartmentCodeService
    {
        private readonly IDepartmentCodeRepository _repository;

        public DepartmentCodeService(IDepartmentCodeRepository repository) { _repository = repository; }

        /// <summary>
        /// Ordered by Code.
        /// </summary>
        public IEnumerable<DepartmentCode> GetDepartmentCodes() => _repository.GetAll().OrderBy(c => c.Code);

        public void CreateDepartmentCode(DepartmentCode departmentCode) => _repository.Insert(departmentCode);

        public void UpdateDepartmentCode(DepartmentCode departmentCode) => _repository.Update(departmentCode);

        public void DeleteDepartmentCode(int id)
        {
            // An unknown id deletes nothing.
            var code = _repository.GetById(id);
            if (code != null) _repository.Delete(code);
        }
    }

    /// <summary>A project's space planning settings (category SpaceProgramSetup).</summary>
    public class ProjectSettingService
    {
        private readonly IProjectSettingRepository _repository;

        public ProjectSettingService(IProjectSettingRepository repository) { _repository = repository; }

        /// <summary>
        /// One setting, found by its name together with the project and category.
        /// </summary>
        public ProjectSetting Get(string name, int projectId, string category) => _repository.Get(name, projectId, category);

        /// <summary>
        /// Every setting of the project in the given category.
        /// </summary>
        public List<ProjectSetting> Get(int projectId, string category) => _repository.Get(projectId, category);

        public void Update(ProjectSetting setting) => _repository.Update(setting);
    }
}
