// Между Armory и Controller
public delegate void ArmoryOpCallbackAsync(
    ArmoryOpResult result,
    ArmoryPriceType   priceType,
    ArmorySlot        slot
);
