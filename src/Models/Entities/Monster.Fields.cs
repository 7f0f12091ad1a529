/*
 * Holds one monster master record: descriptive data and skills in public fields, and nine stats
 * behind public long properties. Each stat's number lives inside an EncryptLong object. Every
 * getter and setter first creates its wrapper holding 0 if it is still null. So an unset stat
 * reads 0, and the first write overwrites that 0 instead of failing on a null wrapper. The nine
 * properties share this exact pattern and differ only in their backing field.
 */
namespace Selririx.Moefan.Models.Entities
{
    using EncryptLong = Selririx.Moefan.Utils.EncryptLong;

    public partial class Monster
    {
        /// <summary>
        /// Plain fields come straight from the server reply; the stats are kept only in EncryptLong
        /// wrappers, and the properties below replace them when the data is read.
        /// </summary>
        public long id;
        public string name;
        public string description;
        public string category;
        public int subCategory;
        public string race;
        public int rarity;
        public string element;
        /// <summary>
        /// Never read directly; go through the properties, which create the wrapper on first use.
        /// </summary>
        private EncryptLong _minLifePoint;
        private EncryptLong _minAttackPower;
        private EncryptLong _minCurePower;
        private EncryptLong _minSpeed;
        private EncryptLong _maxLifePoint;
        private EncryptLong _maxAttackPower;
        private EncryptLong _maxCurePower;
        private EncryptLong _maxSpeed;
        private EncryptLong _defensePower;
        public Skill skill1;
        public Skill skill2;
        public Skill skill3;
        public Skill skill4;		// また使う可能性あかるいので、持っておく
        public Skill skill5;		// また使う可能性あかるいので、持っておく
        public Skill skill6;		// また使う可能性あかるいので、持っておく
        public Skill leaderSkill;
        /// <summary>
        /// 0 stands for none, as GetImageId shows.
        /// </summary>
        public long baseMonsterId; // nullable
        public long battleImageMonsterId; // nullable
        public string targetRace; // null を許容するように変更
        public long displayOrder;
        public string characterVoiceName;
        public long sellCurrencyItemQuantity;

        // ここから下もJSONの代理になる！
        public long minLifePoint
        {
            // Creating the wrapper inside the getter means a read never meets a null wrapper; as a
            // side effect, the first read changes the object.
            get
            {
                if (this._minLifePoint == null) { this._minLifePoint = new EncryptLong(0L); }
                // Value undoes the XOR applied by EncryptLong, so callers get back the plain
                // number last set, e.g. set 120 and read 120.
                return this._minLifePoint.Value;
            }
            set
            {
                // The setter also creates the wrapper first, because Value can only be assigned on
                // an existing EncryptLong.
                if (this._minLifePoint == null) { this._minLifePoint = new EncryptLong(0L); }
                this._minLifePoint.Value = value;
            }
        }
        /// <summary>
        /// Backed by _minAttackPower; reads 0 until first set.
        /// </summary>
        public long minAttackPower
        {
            get
            {
                if (this._minAttackPower == null) { this._minAttackPower = new EncryptLong(0L); }
                return this._minAttackPower.Value;
            }
            set
            {
                if (this._minAttackPower == null) { this._minAttackPower = new EncryptLong(0L); }
                this._minAttackPower.Value = value;
            }
        }
        /// <summary>
        /// Backed by _minCurePower; reads 0 until first set.
        /// </summary>
        public long minCurePower
        {
            get
            {
                if (this._minCurePower == null) { this._minCurePower = new EncryptLong(0L); }
                return this._minCurePower.Value;
            }
            set
            {
                if (this._minCurePower == null) { this._minCurePower = new EncryptLong(0L); }
                this._minCurePower.Value = value;
            }
        }
        /// <summary>
        /// Backed by _minSpeed; reads 0 until first set.
        /// </summary>
        public long minSpeed
        {
            get
            {
                if (this._minSpeed == null) { this._minSpeed = new EncryptLong(0L); }
                return this._minSpeed.Value;
            }
            set
            {
                if (this._minSpeed == null) { this._minSpeed = new EncryptLong(0L); }
                this._minSpeed.Value = value;
            }
        }
        /// <summary>
        /// Backed by _maxLifePoint; reads 0 until first set.
        /// </summary>
        public long maxLifePoint
        {
            get
            {
                if (this._maxLifePoint == null) { this._maxLifePoint = new EncryptLong(0L); }
                return this._maxLifePoint.Value;
            }
            set
            {
                if (this._maxLifePoint == null) { this._maxLifePoint = new EncryptLong(0L); }
                this._maxLifePoint.Value = value;
            }
        }
        /// <summary>
        /// Backed by _maxAttackPower; reads 0 until first set.
        /// </summary>
        public long maxAttackPower
        {
            get
            {
                if (this._maxAttackPower == null) { this._maxAttackPower = new EncryptLong(0L); }
                return this._maxAttackPower.Value;
            }
            set
            {
                if (this._maxAttackPower == null) { this._maxAttackPower = new EncryptLong(0L); }
                this._maxAttackPower.Value = value;
            }
        }
        /// <summary>
        /// Backed by _maxCurePower; reads 0 until first set.
        /// </summary>
        public long maxCurePower
        {
            get
            {
                if (this._maxCurePower == null) { this._maxCurePower = new EncryptLong(0L); }
                return this._maxCurePower.Value;
            }
            set
            {
                if (this._maxCurePower == null) { this._maxCurePower = new EncryptLong(0L); }
                this._maxCurePower.Value = value;
            }
        }
        /// <summary>
        /// Backed by _maxSpeed; reads 0 until first set.
        /// </summary>
        public long maxSpeed
        {
            get
            {
                if (this._maxSpeed == null) { this._maxSpeed = new EncryptLong(0L); }
                return this._maxSpeed.Value;
            }
            set
            {
                if (this._maxSpeed == null) { this._maxSpeed = new EncryptLong(0L); }
                this._maxSpeed.Value = value;
            }
        }
        /// <summary>
        /// Backed by _defensePower; reads 0 until first set.
        /// </summary>
        public long defensePower
        {
            get
            {
                if (this._defensePower == null) { this._defensePower = new EncryptLong(0L); }
                return this._defensePower.Value;
            }
            set
            {
                if (this._defensePower == null) { this._defensePower = new EncryptLong(0L); }
                this._defensePower.Value = value;
            }
        }
    }
}
